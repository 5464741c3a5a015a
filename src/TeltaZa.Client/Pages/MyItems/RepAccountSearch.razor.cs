/*
 * Lists the rep accounts the signed-in user may pick from and reports the chosen one to the parent
 * through OnRepAccountSelection. On initialization it subscribes to authentication changes on the
 * AuthStateProvider parameter and caches the current state. Parameter setting then fetches
 * accounts until a response is stored. The fetch checks the authorization policy against the
 * injected provider's user, sorts results by rep name and assigns the first to CurrentRepAccount,
 * whose setter raises the callback. Disposal removes the subscription.
 */
using System.Net.Http.Json;
using System.Security.Claims;
using TeltaZa.Client.Code;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;

namespace TeltaZa.Client.Pages.MyItems
{
    public partial class RepAccountSearch: IAsyncDisposable
    {
        [Inject]
        IAuthorizationService authService { get; set; } = default!;
        [Inject]
        private AuthenticationStateProvider authStateProvider { get; set; } = default!;
        [Inject]
        private AppState appState { get; set; } = default!;
        [Inject]
        private HttpClient httpClient { get; set; } = default!;
        
        private bool RepAccountIsLoading { get; set; }
        private RepAccount? _currentRepAccount;
        /// <summary>
        /// The handler is kept in a field so DisposeAsync can unsubscribe the same delegate
        /// instance that was added.
        /// </summary>
        private AuthenticationStateChangedHandler? _authStateChangedHandler;
        private RepAccount? CurrentRepAccount
        {
            get => _currentRepAccount;
            // The setter starts SetRepAccountAsync without awaiting it, so the parent's callback
            // may still be running after the assignment returns. A null value is passed through
            // and ignored there.
            set => SetRepAccountAsync(value!);
        }
        private ApiResponseResult<List<RepAccount>>? RepAccountsResponse { get; set; }
        private AuthenticationState? AuthState { get; set; }
        [Parameter, EditorRequired]
        public AuthenticationStateProvider AuthStateProvider { get; set; } = default!;
        [Parameter, EditorRequired]
        public CustomerAccount? UserAccount { get; set; }
        [Parameter, EditorRequired]
        public int? UserAccountId { get; set; }
        [Parameter]
        public EventCallback<RepAccount> OnRepAccountSelection { get; set; }


        protected override async Task OnInitializedAsync()
        {
            // Each authentication change replaces AuthState and re-renders. It does not refetch
            // the account list.
            _authStateChangedHandler = async authStateTask =>
            {
                await SetUserClaims(authStateTask);
            };
            AuthStateProvider!.AuthenticationStateChanged += _authStateChangedHandler;
            AuthState = await AuthStateProvider!.GetAuthenticationStateAsync();
        }

        private async Task SetUserClaims(Task<AuthenticationState> AuthStateTask)
        {
            AuthState = await AuthStateTask;
            StateHasChanged();
        }

        
        
        /// <summary>
        /// A null RepAccountsResponse means no fetch has finished yet. The fetch returns without
        /// storing a response when AuthState is null, the id claim is missing, or the customer type
        /// is 172, so each later parameter update tries again.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (RepAccountsResponse == null)
            {
                await FetchRepAccountsAsync();
            }
        }
        private async Task SetRepAccountAsync(RepAccount RepAccount)
        {
            // A null account, a blank SAP account number, or the already-selected number is
            // ignored. The parent is therefore notified only when the selection really changes.
            if (RepAccount is null || String.IsNullOrEmpty(RepAccount.SAPAccountNumber) || _currentRepAccount?.SAPAccountNumber == RepAccount.SAPAccountNumber)
            {
                return;
            }
            _currentRepAccount = RepAccount;
            await OnRepAccountSelection.InvokeAsync(RepAccount);
        }

        private async Task FetchRepAccountsAsync()
        {
            if (AuthState is null)
            {
                return;
            }

            // The "id" claim only decides whether to fetch; its value is never sent in the
            // request.
            var userIdClaim = AuthState.User.Claims.FirstOrDefault(x => x.Type == "id")?.Value;
            if (!string.IsNullOrEmpty(userIdClaim) && UserAccount.CustomerType != 172)
            {
                RepAccountIsLoading = true;
                StateHasChanged();

                var user = (await authStateProvider.GetAuthenticationStateAsync()).User;
                int? AccountId = appState.CustomerAccountState.AccountID;
                string SiteId = appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId;

                HttpResponseMessage? response;
                
                // Users who meet the AtLeastCustomerService policy query with an empty id.
                // Everyone else sends AccountID from app state. SiteId is appended to the query
                // unencoded in both cases.
                if (await authService.AuthorizedFor(user, "AtLeastCustomerService"))
                {
                    response = await httpClient.GetAsync($"/apis/crm/RepAccount?id=&SiteID="+SiteId);
                }
                else
                {
                    response = await httpClient.GetAsync($"/apis/crm/RepAccount?id={AccountId}&SiteID="+SiteId);
                }

                // The body is read only on a success status; a failed call or a null body becomes
                // an empty list.
                RepAccountsResponse = new ApiResponseResult<List<RepAccount>>
                {
                    Success = response.IsSuccessStatusCode,
                    Message = response.RequestMessage?.ToString() ?? "",
                    Result = response.IsSuccessStatusCode ? (await response.Content.ReadFromJsonAsync<List<RepAccount>>() ?? new List<RepAccount>()) : new List<RepAccount>()
                };
                // Sorting happens before the first entry is taken, so the default selection is the
                // rep whose name sorts first, not the first one the server returned.
                RepAccountsResponse.Result = RepAccountsResponse.Result.OrderBy(x => x.RepName).ToList();
                
                if (RepAccountsResponse.Result.Count > 0)
                {
                    CurrentRepAccount = RepAccountsResponse.Result.First();
                }
                
                RepAccountIsLoading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Unsubscribing here keeps the provider from calling into this component after it is gone.
        /// </summary>
        async ValueTask IAsyncDisposable.DisposeAsync()
        {
            if (_authStateChangedHandler != null)
            {
                AuthStateProvider!.AuthenticationStateChanged -= _authStateChangedHandler;
            }
        }
    }
}
