/*
 * Loads logos for selection in a chain: rep accounts for the signed-in customer account, then the
 * SAP accounts behind the chosen rep, then that SAP account's logos. At each step the list is
 * sorted and its first entry is picked automatically, and the picked logo is reported to the
 * parent through OnLogoForRenderChange. When a customer has no rep accounts, or the user fails the
 * "AtLeastSalesRepresentative" policy after an auth change, logos come straight from the customer
 * account instead. The three loading flags track each step for the page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Authorization;

using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.Logos;
using TeltaZa.Shared.Authorization;
using System.Net.Http.Json;
using System.Security.Claims;
using TeltaZa.Client.Shared;
using TeltaZa.Client.Code;

namespace TeltaZa.Client.Pages.LogoDrop.LogoSelect
{
    public partial class OnFileSAP
    {
        [Inject]
        private HttpClient httpClient { get; set; } = default!;

        [Inject]
        private AppState appState { get; set; } = default!;

        [Inject]
        private IAuthorizationService authService { get; set; } = default!;

        [Inject]
        private AuthenticationStateProvider authStateProvider { get; set; } = default!;

        /// <summary>
        /// Each loading flag is set before its request and cleared in a finally block, so it resets
        /// even when the request throws.
        /// </summary>
        private bool RepAccountIsLoading { get; set; } = false;

        private bool SAPAccountIsLoading { get; set; } = false;

        private bool LogoListIsLoading { get; set; } = false;

        /// <summary>
        /// Filled in OnInitializedAsync and refreshed in OnAuthStateChange from the
        /// "AtLeastSalesRepresentative" policy.
        /// </summary>
        private bool UserIsAtLeastSalesRep = false;

        private RepAccount? _currentRepAccount;

        /// <summary>
        /// The setter starts SetRepAccountAsync and returns without waiting for it. The backing
        /// field is assigned before the first await, so the getter already shows the new account
        /// while its SAP accounts are still loading.
        /// </summary>
        private RepAccount? CurrentRepAccount
        {
            get => _currentRepAccount;
            set => SetRepAccountAsync(value);
        }

        private SAPAccount? _currentSAPAccount;

        private SAPAccount? CurrentSAPAccount
        {
            get => _currentSAPAccount;
            set => SetSAPAccountAsync(value);
        }

        /// <summary>
        /// Null means not loaded yet. OnParametersSetAsync fetches only while this is null, so a
        /// failed response leaves it null and the next parameter update retries.
        /// </summary>
        private List<RepAccount>? RepAccounts { get; set; } = null;

        private List<SAPAccount>? SAPAccounts { get; set; } = null;

        private List<StoredLogo>? Logos { get; set; } = null;

        private ClaimsPrincipal? User { get; set; } = default!;

        [Parameter, EditorRequired]
        public CustomerAccount UserAccount { get; set; }

        [Parameter, EditorRequired]
        public int? UserAccountId { get; set; }

        /// <summary>
        /// Ignores null and the same reference. Any other value is stored and passed to the parent
        /// callback, which is not awaited.
        /// </summary>
        private StoredLogo _logoForRender;
        [Parameter, EditorRequired]
        public StoredLogo LogoForRender
        {
            get => _logoForRender;
            set
            {
                if (value == null || value == _logoForRender)
                    return;

                _logoForRender = value;

                if(OnLogoForRenderChange != null)
                    OnLogoForRenderChange.Invoke(value);
            }
        }

        [Parameter, EditorRequired]
        public Func<StoredLogo, Task>? OnLogoForRenderChange { get; set; }

        private async Task SetRepAccountAsync(RepAccount? RepAccount)
        {
            // Choosing an account with the same SAPAccountNumber as the current one does nothing,
            // so the same SAP accounts are not fetched twice.
            if (RepAccount == null ||
                string.IsNullOrEmpty(RepAccount.SAPAccountNumber) ||
                _currentRepAccount?.SAPAccountNumber == RepAccount.SAPAccountNumber)
                return;

            _currentRepAccount = RepAccount;
            await FetchSAPAccountsAsync(RepAccount.SAPAccountNumber);
        }

        private async Task FetchRepAccountsAsync()
        {
            // All of these must be present. Otherwise the method returns with RepAccounts still
            // null.
            if (User == null || 
                UserAccount == null ||
                UserAccountId == null ||
                string.IsNullOrEmpty(UserAccount.SiteId))
                return;

            try
            {
                RepAccountIsLoading = true;
                // Clears the old SAP list so it is not shown against a rep that is about to
                // change.
                SAPAccounts = null;
                HttpResponseMessage getRepAccountsResponse = await httpClient.GetAsync($"/apis/crm/RepAccount/{UserAccountId}");

                if (getRepAccountsResponse.IsSuccessStatusCode)
                {
                    List<RepAccount>? response = await getRepAccountsResponse.Content.ReadFromJsonAsync<List<RepAccount>>();

                    // A successful reply with a null body becomes an empty list. For example, reps
                    // named "Lee" and "Ade" are sorted to Ade, Lee, and Ade is selected.
                    RepAccounts = response?.OrderBy(x => x.RepName).ToList() ?? new();

                    // With no reps there is nothing to drill into, so the customer account's own
                    // logos are loaded.
                    if (RepAccounts.Count == 0)
                        await FetchUserAccountLogosAsync(UserAccountId);
                    else
                        CurrentRepAccount = RepAccounts.First();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                RepAccountIsLoading = false;
            }
        }

        private async Task SetSAPAccountAsync(SAPAccount? SAPAccount)
        {
            // Choosing the same SAPNumber again does not reload its logos.
            if (SAPAccount == null ||
                string.IsNullOrEmpty(SAPAccount.SAPNumber) ||
                _currentSAPAccount?.SAPNumber == SAPAccount.SAPNumber)
                return;

            _currentSAPAccount = SAPAccount;
            await FetchSAPLogosAsync(SAPAccount.SAPNumber);
        }

        private async Task FetchSAPAccountsAsync(string accountId)
        {
            try
            {
                SAPAccountIsLoading = true;
                // Clears logos from the previous SAP account while the new accounts load.
                Logos = null;
                HttpResponseMessage getAccessiableAccountsResponse = await httpClient.GetAsync($"/apis/crm/AccountAccessLogod?id={accountId}");

                if (getAccessiableAccountsResponse.IsSuccessStatusCode)
                {
                    var response = await getAccessiableAccountsResponse.Content.ReadFromJsonAsync<List<SAPAccount>>();
                    SAPAccounts = response?.OrderBy(x => x.AccountName).ToList() ?? new();

                    if (SAPAccounts.Count > 0)
                        CurrentSAPAccount = SAPAccounts.First();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                SAPAccountIsLoading = false;
                // Rerenders explicitly because this runs from property setters, not only from
                // component events.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Takes a request that has already started, so a failure in the request surfaces at the
        /// await below and is caught here. Shared by the SAP and customer-account logo loads.
        /// </summary>
        private async Task FetchLogosAsync(Task<HttpResponseMessage> HttpResponseTask)
        {
            try
            {
                LogoListIsLoading = true;
                HttpResponseMessage getLogosResponse = await HttpResponseTask;

                if (getLogosResponse.IsSuccessStatusCode)
                {
                    var response = await getLogosResponse.Content.ReadFromJsonAsync<List<StoredLogo>>();
                    Logos = response?.OrderBy(x => x.MaterialDescription).ToList() ?? new();

                    // Assigning through the property sends the first logo, sorted by
                    // MaterialDescription, to the parent callback.
                    if (Logos.Count > 0)
                        LogoForRender = Logos.First();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                LogoListIsLoading = false;
                StateHasChanged();
            }
        }

        private async Task FetchSAPLogosAsync(string SAPNumber)
        {
            try
            {
                await FetchLogosAsync(httpClient.GetAsync($"/apis/logo/LogosOnFile_SAP?AccountId={SAPNumber}"));
            }
            catch (Exception)
            {
            }
        }

        private async Task FetchUserAccountLogosAsync(int? AccountId)
        {
            try
            {
                await FetchLogosAsync(httpClient.GetAsync($"/apis/logo/LogosOnFile?AccountId={AccountId}"));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles AuthenticationStateChanged. It re-reads the user and the policy result, then
        /// rerenders.
        /// </summary>
        private async void OnAuthStateChange(Task<AuthenticationState> AuthStateTask)
        {
            AuthenticationState authState = await AuthStateTask;

            User = authState.User;

            UserIsAtLeastSalesRep = await authService.AuthorizedFor(User, "AtLeastSalesRepresentative");

            // Users below sales rep get the logos of the account held in appState, not
            // UserAccountId.
            if(!UserIsAtLeastSalesRep)
                await FetchUserAccountLogosAsync(appState.CustomerAccountState.AccountID);

            StateHasChanged();
        }

        protected override async Task OnInitializedAsync()
        {
            // Must be matched by the unsubscribe in DisposeAsync, or the provider keeps calling
            // into this component after it is gone.
            authStateProvider.AuthenticationStateChanged += OnAuthStateChange;

            AuthenticationState authState = await authStateProvider.GetAuthenticationStateAsync();
            User = authState.User;

            UserIsAtLeastSalesRep = await authService.AuthorizedFor(User, "AtLeastSalesRepresentative");
        }

        protected override async Task OnParametersSetAsync()
        {
            // Runs on every parameter update but fetches only until a rep list exists.
            if (RepAccounts == null)
                await FetchRepAccountsAsync();
        }

        async ValueTask IAsyncDisposable.DisposeAsync()
        {
            authStateProvider.AuthenticationStateChanged -= OnAuthStateChange;
        }
    }
}
