/*
 * Holds the per-session client state objects (customer account, menus, cart, search and credit
 * application) and builds most of them in the constructor, handing some of them this instance.
 * Initialize runs once: it awaits the account, menu and cart states, marks itself ready, raises
 * the initialized events and only then subscribes to account changes. Logos for the cart's SAP
 * account are fetched lazily, cached, and cleared when the account changes. Dispose removes the
 * account-change subscription.
 */
using Blazored.LocalStorage;
using Blazored.Toast.Services;
using TeltaZa.Client.Services.Auth;
using TeltaZa.Shared;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Logos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Claims;


namespace TeltaZa.Client.Code
{
    public class AppState : IDisposable
    {
        /// <summary>
        /// Set only by Initialize, so later calls to Initialize do nothing.
        /// </summary>
        bool _isInitialized;
        ILocalStorageService _localStorage;
        AuthenticationStateProvider _authenticationStateProvider;
        readonly HttpClient _httpClient;
        private IAuthorizationService _authService;
        /// <summary>
        /// Keeps the exact delegate that was subscribed, because Dispose can only unsubscribe it by
        /// passing the same instance.
        /// </summary>
        private Action? _accountChangedHandler;

        public bool IsInitialized => _isInitialized;

        public event Func<Task>? OnInitializedAsync;
        public event Action? OnInitialized;
        /// <summary>
        /// Called once from Initialize, after the three states have initialized.
        /// </summary>
        private void NotifyInitialized()
        {
            OnInitializedAsync?.Invoke();
            OnInitialized?.Invoke();
        }
        public SearchState? SearchState { get; }

        public CustomerAccountState? CustomerAccountState { get; }
        public MenusState? MenuState { get; }

        public CartState? CartState { get; }

        public CreditAppState? CreditAppState { get; }

        /// <summary>
        /// A null value means the logos are not loaded yet. OnAccountChange resets the field to
        /// null, so the next read fetches them again.
        /// </summary>
        List<StoredLogo>? AccountLogos;
        public async Task<IReadOnlyList<StoredLogo>> GetAccountIDLogos()
        {
            if (AccountLogos == null)
            {
                await LoadAccountLogos();
            }
            return AccountLogos!.AsReadOnly();
        }

        public async Task<Task> LoadAccountLogos()
        {
            AccountLogos = new List<StoredLogo>();
            // SoldTo is used unless ShipTo is non-empty and differs from it. For example, SoldTo
            // "100" with ShipTo "200" requests logos for "200", while an empty ShipTo or a ShipTo
            // of "100" requests "100".
            string sapnumber = CartState.CartHeader.SoldTo;
            if (!string.IsNullOrEmpty(CartState.CartHeader.ShipTo) && CartState.CartHeader.SoldTo != CartState.CartHeader.ShipTo)
            {
                sapnumber = CartState.CartHeader.ShipTo;
            }
            AccountLogos = await LoadSAPCustomerLogos(sapnumber);
            return Task.CompletedTask;
        }
        public AppState(ILocalStorageService localStorageService,
                        AuthenticationStateProvider authenticationStateProvider,
                        HttpClient httpClient,
                        IAuthorizationService authorizationService,
                        IToastService toastService,
                        CreditAppState creditAppState)
        {
            _localStorage = localStorageService;
            _authenticationStateProvider = authenticationStateProvider;
            _httpClient = httpClient;
            _authService = authorizationService;
            CustomerAccountState = new CustomerAccountState(localStorageService, httpClient, authenticationStateProvider);
            MenuState = new MenusState(localStorageService, httpClient, authenticationStateProvider, this);
            CartState = new CartState(localStorageService, httpClient, _authenticationStateProvider, _authService, toastService, this);
            SearchState = new SearchState(localStorageService, httpClient, this);
            CreditAppState = creditAppState;

        }

        public async Task Initialize()
        {
            if (!_isInitialized)
            {
                // Each state is awaited before the next one starts, in the order account, menus,
                // cart.
                await CustomerAccountState.InitializeAsync();
                await MenuState.InitializeAsync();
                await CartState.InitializeAsync();

                _isInitialized = true;
                NotifyInitialized();
                // Subscribing after initialization means account changes raised before this point
                // do not clear search or logos.
                _accountChangedHandler = async () => await OnAccountChange();
                CustomerAccountState.OnCustomerAccountChanged += _accountChangedHandler;
            }
        }
        //if they change shipto and soldto we need to clear search
        public async Task OnAccountChange()
        {
            // Marks search as stale and drops the cached logos, so GetAccountIDLogos reloads them
            // for the new sold-to or ship-to.
            SearchState.SetAcctChanged();
            AccountLogos = null;
        }
        async Task<List<StoredLogo>> LoadAccountIDLogos()
        {

            // Queries logos by the customer account ID. A failed status returns an empty list.
            var response = await _httpClient.GetAsync($"/apis/logo/LogosOnFile?AccountId={CustomerAccountState.AccountID}");

            if (!response.IsSuccessStatusCode) return new List<StoredLogo>();

            return await response.Content.ReadFromJsonAsync<List<StoredLogo>>() ?? new List<StoredLogo>();
        }
        async Task<List<StoredLogo>> LoadSAPCustomerLogos(string SAPNumber)
        {
            // With no number, no request is sent and an empty list is returned, and
            // LoadAccountLogos caches that empty list.
            if (string.IsNullOrEmpty(SAPNumber))
            {
                return new List<StoredLogo>();
            }

            var response = await _httpClient.GetAsync("/api/SAPAccount/" + SAPNumber+"/Logos");

            // A failed HTTP status, a Success flag of false, or a null Result all give an empty
            // list.
            if (!response.IsSuccessStatusCode) return new List<StoredLogo>();
            var result= await response.Content.ReadFromJsonAsync< ApiResponseResult<List<StoredLogo>>>();
            if (result.Success == false) return new List<StoredLogo>();
            return result.Result ?? new List<StoredLogo>();
        }

        public void Dispose()
        {
            // The handler exists only if Initialize ran, so disposing an uninitialized instance
            // does nothing.
            if (_accountChangedHandler != null)
            {
                CustomerAccountState.OnCustomerAccountChanged -= _accountChangedHandler;
            }
         }
      }
}
