/*
 * Holds the signed-in customer's shopping cart on the client and keeps it in step with the
 * server's cart API over HttpClient. InitializeAsync subscribes to account changes, and each
 * change resolves the cart ID for the current account and site. It then loads the header, the
 * displays and the freight options in that order. The cart ID, header, logo additions, display
 * list and freight options are shared by nearly every method. Most mutators send a change to the
 * server, reload the affected state, and raise the cart-changed or pricing events so subscribed
 * components can re-render.
 */
using Blazored.LocalStorage;
using Blazored.Toast.Services;
using TeltaZa.Shared;
using TeltaZa.Shared.Authorization;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.Addresses;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Logos;
using TeltaZa.Shared.Models.Orders;
using TeltaZa.Shared.Models.YunIO;
using TeltaZa.Shared.OrderDetails.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.FeatureManagement;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text;
using System.Text.Json;

namespace TeltaZa.Client.Code
{
    /// <summary>
    /// One instance per client scope, built with the services it calls. InitializeAsync must run
    /// before the cart ID and loaded state mean anything. Dispose detaches the account-change
    /// handler that InitializeAsync attached.
    /// </summary>
    public class CartState : IDisposable
    {
        private readonly ILocalStorageService _localStorageService;
        private HttpClient _httpClient;
        private AppState _appState;
        private AuthenticationStateProvider _authenticationStateProvider;
        private IAuthorizationService _authService;
        private IToastService _toastService;
        /// <summary>
        /// Kept so that Dispose can detach the exact delegate that InitializeAsync attached. It
        /// stays null until InitializeAsync runs.
        /// </summary>
        private Action? _onCustomerAccountChanged;

        /// <summary>
        /// Raised only through NotifyPricingMayHaveChanged, and only once
        /// CartPagePricingParametersLoaded is true.
        /// </summary>
        public event Func<Task> OnPricingStateChangedAsync;
        public event Func<Task> OnCartStateChangedAsync;
        public event Action OnCartStateChanged;

        /// <summary>
        /// The async event is started but not awaited, so the synchronous event fires right away.
        /// Handlers of the async event may still be running when this returns.
        /// </summary>
        private void NotifyStateHasChanged()
        {
            _ = OnCartStateChangedAsync?.Invoke();
            OnCartStateChanged?.Invoke();
        }

        /// <summary>
        /// Pricing notifications are dropped, not queued, while the flag is false. A change made
        /// before the flag is set raises no later event.
        /// </summary>
        public void NotifyPricingMayHaveChanged()
        {
            if(CartPagePricingParametersLoaded) {
                _ = OnPricingStateChangedAsync?.Invoke();
            }
        }

        public bool CartPagePricingParametersLoaded { get; set; }

        /// <summary>
        /// Becomes true after the first InitializeAsync call. It does not say whether the server
        /// calls made there succeeded.
        /// </summary>
        public bool Initialized => _isInitialized;
        public decimal? CartID => _cartID;
        public IReadOnlyList<CartDisplay> CartDisplays => _cartDisplays.AsReadOnly();
        /// <summary>
        /// The setter also writes the list as JSON into the header's CartLogosJSON, so the two stay
        /// in step. A null value is stored as an empty JSON array. Only the private setter does
        /// this: LoadCartHeader writes the backing field directly, because there the JSON came from
        /// the header itself.
        /// </summary>
        public List<Models.LogoAddition> CartLogoAdditions
        {
            get => _cartLogoAdditions;
            private set
            {
                _cartLogoAdditions = value;
                _cartHeader.CartLogosJSON = JsonSerializer.Serialize(value ?? new List<Models.LogoAddition>());
            }
        }
        public ExtranetCartHeader CartHeader => _cartHeader;
        public string CartToken => _cartToken;
        public string PayUrl => _payUrl;
        public bool PaymentVerified => _paymentVerified;
        public List<FreightOptionRecord> FreightOptions => _freightOptions;

        private List<CartDisplay> _cartDisplays = new List<CartDisplay>();
        private List<Models.LogoAddition> _cartLogoAdditions = new List<Models.LogoAddition>();

        private ExtranetCartHeader _cartHeader = new ExtranetCartHeader();
        private bool _isInitialized;
        private decimal? _cartID;
        private string _cartToken = string.Empty;
        private string _payUrl = string.Empty;
        private List<FreightOptionRecord> _freightOptions = new List<FreightOptionRecord>();
        /// <summary>
        /// Set once LoadCartDisplays has filled the list. Until then GetCartCount returns null
        /// instead of zero, which lets callers tell "not loaded yet" from "empty".
        /// </summary>
        private bool isCartLoaded;
        private bool _paymentVerified;
        public bool isFreightEditing = false;
        public bool isPRAddressAllowed = false;

        public CartState(ILocalStorageService localStorage, HttpClient httpClient, AuthenticationStateProvider authenticationStateProvider, IAuthorizationService authorizationService, IToastService toastService, AppState appState)
        {
            _localStorageService = localStorage;
            _httpClient = httpClient;
            _appState = appState;
            _authenticationStateProvider = authenticationStateProvider;
            _authService = authorizationService;
            _toastService = toastService;
        }
        /// <summary>
        /// The subscription is attached only on the first call, so calling this again never stacks
        /// handlers. The first load runs inline, so the cart is loaded when the first call
        /// completes.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (!_isInitialized)
            {
                // The async lambda becomes an Action, which makes it async void. The account-state
                // event does not wait for the reload to finish when it fires.
                _onCustomerAccountChanged = async () => await CustomerAccountState_OnCustmerAccountChanged();
                _appState.CustomerAccountState.OnCustomerAccountChanged += _onCustomerAccountChanged;
                await CustomerAccountState_OnCustmerAccountChanged();
            }
            _isInitialized = true;
        }

        /// <summary>
        /// Resolves the cart for the current account and site, then refreshes everything that
        /// depends on it. On logout only the cart ID is cleared; the header, displays and freight
        /// options keep their last values. If the response body does not parse as a decimal, the
        /// previous cart ID is kept and the loads below run against it.
        /// </summary>
        private async Task CustomerAccountState_OnCustmerAccountChanged()
        {
            if (!_appState.CustomerAccountState.AccountIsLoggedIn)
            {
                _cartID = null;
                return;
            }
            var cartResponse = await _httpClient.GetAsync($"/apis/cart/cart/cartid/{_appState.CustomerAccountState.AccountID}/{_appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId}");

            if (!cartResponse.IsSuccessStatusCode) return;
            var strCartid = await cartResponse.Content.ReadAsStringAsync();
            decimal cartIdResult;
            if (decimal.TryParse(strCartid, out cartIdResult))
            {
                _cartID = cartIdResult;
            }
            // The header is loaded first because the display load, freight options and later
            // validation read SoldTo, ShipTo and status from it.
            await LoadCartHeader();
            await LoadCartDisplays();
            await SetCartFreightOptions();
            NotifyPricingMayHaveChanged();
        }

        /// <summary>
        /// Same refresh as an account change, but it always raises the cart-changed events at the
        /// end, even when the refresh returned early.
        /// </summary>
        public async Task ReloadCart()
        {
            await CustomerAccountState_OnCustmerAccountChanged();
            NotifyStateHasChanged();
        }

        /// <summary>
        /// Sums TotalUnits across displays. For example, displays with 3 and 5 units give 8. The
        /// method has no awaits, so it completes synchronously.
        /// </summary>
        public async Task<int?> GetCartCount()
        {
            return (isCartLoaded) ? _cartDisplays.Count == 0 ? 0 : _cartDisplays.Sum(x => x.TotalUnits) : null;
        }

        /// <summary>
        /// Replaces the whole display list. References obtained earlier from CartDisplays or
        /// GetCartDisplay then point to detached objects.
        /// </summary>
        public async Task LoadCartDisplays()
        {
            if (!_cartID.HasValue) return;
            _cartDisplays = (await LoadCartDisplays(_cartID))!;
            isCartLoaded = true;
            NotifyStateHasChanged();
        }

        /// <summary>
        /// Fetches the header for the given ID first. When its status is 100, it asks the server to
        /// recompute the start and cancel dates before the displays are read. That date update uses
        /// the instance's CartID, not the cartid argument, and it reloads the instance header. On
        /// any failure this returns an empty list rather than null.
        /// </summary>
        public async Task<List<CartDisplay>> LoadCartDisplays(decimal? cartid)
        {
            var cartDisplays = new List<CartDisplay>();
            if (!cartid.HasValue) return cartDisplays!;
            
            var cartHeader = await LoadCartHeader(cartid);
            if (cartHeader?.CartStatus == 100)
            {
                await UpdateStartCancelDate();
            }
            var response = await _httpClient.GetAsync($"/apis/cart/cart/{cartid}/cartdisplays");
            if (!response.IsSuccessStatusCode)
            {
                var error = await response.Content.ReadAsStringAsync();
                await App.LogErrorToServer("Failed to get cart displays : " + error);
                return cartDisplays!;
            }
            return (await response.Content.ReadFromJsonAsync<List<CartDisplay>>() ?? new List<CartDisplay>())!;
        }

        /// <summary>
        /// Replaces the header with the server copy, or with an empty header when none comes back.
        /// It then rebuilds the logo additions from the header's CartLogosJSON, treating null or
        /// empty JSON as an empty array.
        /// </summary>
        public async Task LoadCartHeader()
        {
            if (!_cartID.HasValue) return;
            string logoJSON;
            var response = await LoadCartHeader(_cartID);
            _cartHeader = response is not null ? response : new ExtranetCartHeader();
            logoJSON = string.IsNullOrEmpty(_cartHeader?.CartLogosJSON) ? "[]" : _cartHeader.CartLogosJSON;
            _cartLogoAdditions = JsonSerializer.Deserialize<List<Models.LogoAddition>>(logoJSON);
        }

        /// <summary>
        /// Returns null when there is no ID or the request fails. When the body is JSON null it
        /// returns an empty header, so a null result always means no ID or a failed request.
        /// </summary>
        public async Task<ExtranetOrderHeader?> LoadOrderHeader(decimal? cartid)
        {
            if (!cartid.HasValue) return null;
            var response = await _httpClient.GetAsync($"/apis/cart/order/{cartid.Value}");
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("Failed to get cart order : " + await response.Content.ReadAsStringAsync());
                return null;
            }

            return await response.Content.ReadFromJsonAsync<ExtranetOrderHeader>() ?? new ExtranetOrderHeader();
        }

        /// <summary>
        /// Returns null when there is no ID or the request fails. Unlike LoadOrderHeader, a JSON
        /// null body also comes back as null.
        /// </summary>
        public async Task<List<ExtranetOrderLine>?> LoadOrderLines(decimal? cartid)
        {
            if (!cartid.HasValue) return null;
            var response = await _httpClient.GetAsync($"/apis/cart/order/{cartid.Value}/Lines");
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("Failed to get order lines : " + await response.Content.ReadAsStringAsync());
                return null;
            }
            return await response.Content.ReadFromJsonAsync<List<ExtranetOrderLine>>();
        }

        /// <summary>
        /// Never returns null for a missing ID or an HTTP failure: both give an empty header.
        /// Callers that check CartStatus therefore see the default status, not 100.
        /// </summary>
        public async Task<ExtranetCartHeader?> LoadCartHeader(decimal? cartid)
        {
            if (!cartid.HasValue) return new ExtranetCartHeader();
            var response = await _httpClient.GetAsync($"/apis/cart/cart/{cartid.Value}/CartHeader");

            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("Failed to get cart header : " + await response.Content.ReadAsStringAsync());
                return new ExtranetCartHeader();
            }
            return await response.Content.ReadFromJsonAsync<ExtranetCartHeader>();
        }

        public CartDisplay? GetCartDisplay(int CartDisplayID) => _cartDisplays.FirstOrDefault(x => x.CartDisplayID == CartDisplayID)!;

        /// <summary>
        /// The first eight characters of MaterialColor become the style and the rest become the
        /// color code. For example, "ABCDEFGH123" gives style "ABCDEFGH" and color "123". A string
        /// shorter than eight characters throws from the range operator. Logo carries serialized
        /// LineLogo JSON when called from ReOrder. Without a cart ID, the account and cart ID are
        /// sent as 0.
        /// </summary>
        public async Task<CartDisplay> GetNewCartDisplay(string MaterialColor, string Logo = "")
        {
            NewCartDisplayParameters parms = new()
            {
                AccountID = _appState.CustomerAccountState.AccountID ?? 0,
                CartID = _cartID ?? 0M,
                SiteID = _appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId,
                Logo = Logo,
                Style = MaterialColor[..8],
                ColorCode = MaterialColor[8..]
            };
            var response = await _httpClient.GetAsync($"/apis/cart/cart/NewCartDisplay?{parms.GetQueryString()}");
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("Error getting new Cart Display " + response.ReasonPhrase);
                return new CartDisplay();
            }

            return await response.Content.ReadFromJsonAsync<CartDisplay>();
        }

        /// <summary>
        /// The server wraps the list in an ApiResponseResult. Null is returned for a missing ID, an
        /// HTTP failure, or a wrapper whose Success is false.
        /// </summary>
        public async Task<List<CartDisplayComponents>?> GetCartDisplayComponentsAsync(decimal? cartid)
        {
            if (!cartid.HasValue) return null;
            var response = await _httpClient.GetAsync($"/apis/cart/cart/{cartid.Value}/CartComponents");
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("Failed to get components for cartid");
                return null;
            }
            var components = await response.Content.ReadFromJsonAsync<ApiResponseResult<List<CartDisplayComponents>>>();
            if (!components.Success)
            {
                Console.WriteLine("Error getting components: " + components.Message);
                return null;
            }
            return components.Result;
        }

        /// <summary>
        /// Single-display version of GetCartDisplayComponentsAsync, with the same null results on a
        /// missing ID, HTTP failure or unsuccessful wrapper.
        /// </summary>
        public async Task<CartDisplayComponents?> GetCartDisplayComponentsForCardIDAsync(decimal? CartID, int CartDisplayID)
        {
            if (!CartID.HasValue) return null;
            var response = await _httpClient.GetAsync($"/apis/cart/cart/{CartID.Value}/Components/{CartDisplayID}");
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("Failed to get components for cartid");
                return null;
            }
            var components = await response.Content.ReadFromJsonAsync<ApiResponseResult<CartDisplayComponents>>();
            if (!components.Success)
            {
                Console.WriteLine("Error getting components: " + components.Message);
                return null;
            }
            return components.Result;
        }

        /// <summary>
        /// Needs a cart ID, because .Value throws InvalidOperationException when there is none. The
        /// local displays are cleared even if the server delete fails. The order reason is blanked
        /// and the header saved before any applied promo code is removed.
        /// </summary>
        public async Task EmptyCart()
        {
            var response = await _httpClient.DeleteAsync($"/apis/cart/cart/{_cartID!.Value}");
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("Error emptying cart.");
            }
            _cartHeader.OrderReason = "";
            await UpdateCartHeader();
            await RemovePromoCode();
            _cartDisplays.Clear();
            NotifyStateHasChanged();
        }

        /// <summary>
        /// Removes the display from the local list by reference, so it must be an instance from
        /// CartDisplays. The shipping selection and promo code are then cleared on the server as
        /// well, before both events fire.
        /// </summary>
        public async Task DeleteCartDisplay(CartDisplay cartDisplay)
        {
            var response = await _httpClient.DeleteAsync($"/apis/cart/cart/{CartID}/CartDisplay/{cartDisplay.CartDisplayID}");
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("Error deleting cart.");
            }
            _cartDisplays.Remove(cartDisplay);
            await RemoveShipping();
            await RemovePromoCode();
            NotifyStateHasChanged();
            NotifyPricingMayHaveChanged();
        }

        /// <summary>
        /// Existing displays (ID &gt; 0) go by PUT to .../CartDisplay/{id}/{account}/{site}. New
        /// ones go by POST to .../CartDisplay/{account}/{site}. An HTTP error is only logged and
        /// the reload still runs. Pass reload false to batch several saves, as ReOrder does, and
        /// refresh once at the end.
        /// </summary>
        public async Task SaveCartDisplay(CartDisplay cartDisplay, bool reload = true)
        {
            if (cartDisplay is null) return;
            var uri = new StringBuilder();
            uri.Append($"/apis/cart/cart/{_cartID!.Value}/CartDisplay/");
            if (cartDisplay.CartDisplayID > 0)
            {
                uri.Append(cartDisplay.CartDisplayID + "/");
            }
            uri.Append($"{_appState.CustomerAccountState.AccountID}/{_appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId}");

            var response = cartDisplay.CartDisplayID > 0
                ? await _httpClient.PutAsJsonAsync(uri.ToString(), cartDisplay)
                : await _httpClient.PostAsJsonAsync(uri.ToString(), cartDisplay);

            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine($"Error : {response.StatusCode} : {response.RequestMessage}");
            }
            // Refresh order: server dates, then the display list, then validation (which also
            // writes the header's distribution value), then the pricing event.
            if (reload)
            {
                await UpdateStartCancelDate();
                await LoadCartDisplays();
                await ValidateCart();
                NotifyPricingMayHaveChanged();
            }
        }

        /// <summary>
        /// Bulk version of SaveCartDisplay: the whole set is sent in one PUT to the CartDisplays
        /// route, followed by the same refresh sequence.
        /// </summary>
        public async Task UpdateCartDisplays(IEnumerable<CartDisplay> cartDisplays)
        {
            var uri = $"/apis/cart/cart/{_cartID!.Value}/CartDisplays/{_appState.CustomerAccountState.AccountID}/{_appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId}";
            var response = await _httpClient.PutAsJsonAsync(uri, cartDisplays.ToList());
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine($"Error : {response.StatusCode} : {response.RequestMessage}");
            }

            await UpdateStartCancelDate();
            await LoadCartDisplays();
            await ValidateCart();
            NotifyPricingMayHaveChanged();
        }

        /// <summary>
        /// The property setter also empties CartLogosJSON, so the saved header carries no logos.
        /// </summary>
        public Task ClearCartLogos()
        {
            CartLogoAdditions = new();
            return UpdateCartHeader();
        }

        /// <summary>
        /// The header save starts at once and runs alongside the availability lookups. The finally
        /// block awaits it, so its outcome is observed even if merging throws. Displays that have a
        /// logo whose Notes contain ": FanShop" are skipped. Every other display has its logos
        /// replaced in place, since these are the objects held in the display list.
        /// </summary>
        public async Task UpdateCartLogos(IEnumerable<Models.LogoAddition> newLogos)
        {
            CartLogoAdditions = newLogos.ToList();
            var updateTask = UpdateCartHeader();

            // Select is lazy, so ApplyCartLogos runs only when Task.WhenAll enumerates this
            // sequence below.
            var toSeattle = _cartDisplays.Where(d => (d is not null && !d.Logos.Any(l => l.Notes.Contains(": FanShop"))))
                                            .Select(ApplyCartLogos);
            try
            {
                // MergeToSeattle returns null when availability cannot be read or does not cover
                // the quantity. Only displays that merged fully are sent. If none merged, nothing
                // is saved, even though the logos were already rewritten in memory.
                var mergedToSeattle = (await Task.WhenAll(toSeattle.Select(MergeToSeattle))).Where(c => c is not null);

                if (mergedToSeattle.Any())
                {
                    await UpdateCartDisplays(mergedToSeattle);
                }
            }
            finally
            {
                await updateTask;
            }
        }

        /// <summary>
        /// Clears the display's three logo lists and rebuilds them from CartLogoAdditions. Account
        /// logos become LineLogo entries, new-logo requests become development forms, and any other
        /// addition type becomes a link form.
        /// </summary>
        private CartDisplay? ApplyCartLogos(CartDisplay cartDisplay)
        {
            if (cartDisplay is null) return null;
            cartDisplay.Logos = new List<LineLogo>();
            cartDisplay.LogoDevelopmentForms = new List<LogoDevelopmentForm>();
            cartDisplay.LogoLinkForms = new List<LogoLinkForm>();

            foreach (var logo in CartLogoAdditions)
            {
                switch (logo.AdditionType)
                {
                    case LogoAdditionType.AccountLogo:
                        var line = JsonSerializer.Deserialize<LineLogo>(JsonSerializer.Serialize(logo.AccountBoundLogo))!;
                        // Each display gets its own copy of the AccountBoundLogo, so each one
                        // keeps its own MaterialColor.
                        line.MaterialColor = cartDisplay.Material + cartDisplay.Color;
                        // The color prefix is added only to non-empty Notes that do not already
                        // start with it. For example, material-color "ABC12345RED" and Notes "Left
                        // chest" give "ABC12345RED: Left chest". Running this twice does not
                        // prefix twice.
                        if (line.Notes.Length > 0 && line.Notes.IndexOf(line.MaterialColor) != 0) line.Notes = line.MaterialColor + ": " + line.Notes;
                        cartDisplay.Logos.Add(line);
                        break;
                    case LogoAdditionType.NewLogoDevelopment:
                        cartDisplay.LogoDevelopmentForms.Add(logo.NewLogoDevelopment);
                        break;
                    default:
                        cartDisplay.LogoLinkForms.Add(logo.LogoLinkForm);
                        break;
                }
            }
            return cartDisplay;
        }

        /// <summary>
        /// For each size in QtyTable, NewQtyTable entries shaped
        /// "{materialColor}_{size}_{plant}_{qty}" are folded into one entry for plant 0010. This
        /// works only if the material-color has no underscore, because the quantity is read from
        /// the fourth part. Any size the 0010 availability cannot cover makes the whole display
        /// fail with a warning and return null.
        /// </summary>
        private async Task<CartDisplay?> MergeToSeattle(CartDisplay cartDisplay)
        {
            if (cartDisplay is null) return null;

            var materialColor = cartDisplay.Material + cartDisplay.Color;

            List<OrderedAvailItem> seattleAvail = new List<OrderedAvailItem>();
            var availResponse = await _httpClient.GetAsync($"/api/Availability/{materialColor}/0010");
            if (availResponse.IsSuccessStatusCode)
            {
                seattleAvail = await availResponse.Content.ReadFromJsonAsync<List<OrderedAvailItem>>() ?? new List<OrderedAvailItem>();
            }
            else
            {
                _toastService.ShowWarning($"Unable to get availability for {materialColor}");
                return null;
            }

            // Only sizes present in QtyTable are merged, so NewQtyTable entries for other sizes
            // are left as they are.
            foreach (var (size, qty) in cartDisplay.QtyTable)
            {
                var mergeCandidates = cartDisplay.NewQtyTable.Where(x => x.Contains($"_{size}_")).ToList();

                if (mergeCandidates is null || !mergeCandidates.Any()) continue;

                // Example: "ABC12345RED_M_0040_3" and "ABC12345RED_M_0050_2" sum to 5. If 0010
                // reports at least 5 available for M, they become one entry,
                // "ABC12345RED_M_0010_5".
                var numberToMerge = mergeCandidates.Select(x => int.Parse(x.Split('_')[3]))
                                                    .Sum();

                var numberOfAvailSeattle = (int)seattleAvail.Where(x => x.Size == size).Sum(x => x.AvailableQty);

                if (numberToMerge > numberOfAvailSeattle)
                {
                    _toastService.ShowWarning($"Unable to merge {numberToMerge} {size} {materialColor} items into the Seattle warehouse.");
                    return null;
                }

                var exampleCandidate = mergeCandidates.First().Split('_');

                var mergedKeyWithoutQty = $"{exampleCandidate[0]}_{exampleCandidate[1]}_0010";
                var mergedKey = $"{mergedKeyWithoutQty}_{numberToMerge}";

                // Removing by the exact candidate strings leaves entries for other sizes
                // untouched.
                cartDisplay.NewQtyTable.RemoveAll(z => mergeCandidates.Contains(z));
                cartDisplay.NewQtyTable.Add(mergedKey);
            }

            return cartDisplay;
        }

        /// <summary>
        /// StartDate goes into the URL path as given, so its format must suit the server route. The
        /// header is reloaded only on success.
        /// </summary>
        public async Task UpdateStartDate(string StartDate)
        {
            string uri = $"/apis/cart/cart/{CartID}/SetStartDate/{StartDate}";
            var response = await _httpClient.GetAsync(uri);
            if (response.IsSuccessStatusCode) await LoadCartHeader();
        }

        /// <summary>
        /// Called before display loads and after saves so the header's dates match the current
        /// lines. This call sends no request body, so the server works the dates out.
        /// </summary>
        public async Task UpdateStartCancelDate()
        {
            string uri = $"/apis/cart/cart/{CartID}/UpdateStartCancelDate";
            var response = await _httpClient.GetAsync(uri);
            if (response.IsSuccessStatusCode) await LoadCartHeader();
        }

        /// <summary>
        /// The body is read whatever the status code, and a null result becomes an empty list.
        /// </summary>
        public async Task<List<int>> CheckAvailability()
        {
            var response = await _httpClient.GetAsync($"/apis/cart/{_cartID }/CheckCartAvailability");
            var availCalendar = await response.Content.ReadFromJsonAsync<List<int>>();
            if (availCalendar == null) return new List<int>();
            return availCalendar;
        }

        /// <summary>
        /// Refreshes the header's distribution value from the sold-to account and saves it before
        /// the server validates the cart. GetCartSAPAcctInfo never returns null, so this save
        /// always runs, even with an empty account. Needs a cart ID. An HTTP failure gives an empty
        /// error list, which callers cannot tell from "no errors".
        /// </summary>
        public async Task<List<CartValidationError>> ValidateCart()
        {
            var sapAcctInfo = await GetCartSAPAcctInfo();
            if (sapAcctInfo is not null)
            {
                CartHeader.DistributionValue = sapAcctInfo.Distribution;
                await UpdateCartHeader();
            }

            var cartErrors = new List<CartValidationError>();
            var response = await _httpClient.GetAsync($"/apis/cart/cart/{_cartID!.Value}/ValidateCart/{_appState.CustomerAccountState.AccountID}/{_appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId}");
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("Error validating card " + response.ReasonPhrase);
                return cartErrors;
            }

            var cartErrorResp = await response.Content.ReadFromJsonAsync<List<CartValidationError>>();
            cartErrors = cartErrorResp ?? new List<CartValidationError>();
            return cartErrors;
        }

        /// <summary>
        /// Step 1 checks accounts and the PO length, step 2 adds the display and logo-file checks,
        /// and step 3 adds the shipping checks. Step 0 or below returns an empty list without
        /// checking anything.
        /// </summary>
        public async Task<List<string>> VerifyCartCanSubmit(int Step)
        {
            List<string> ErrorMessages = new List<string>();
            // The steps add up: step 3 also runs the checks for steps 1 and 2, and only step 3
            // asks the server to validate first; the server's errors lead the messages.
            if (Step == 3)
            {
                ErrorMessages.AddRange((await ValidateCart()).Select(x => x.Message));
            }
            if (Step > 0)
            {
                if (string.IsNullOrEmpty(_cartHeader.SoldTo)) ErrorMessages.Add("No Main Account selected");
                if (string.IsNullOrEmpty(_cartHeader.ShipTo)) ErrorMessages.Add("No Local Account selected");
                if (_cartHeader.PurchaseOrderNumber?.Length > 20) ErrorMessages.Add("Purchase order longer than 20 characters");
            }
            if (Step > 1)
            {
                if (_cartDisplays.Count == 0)
                {
                    ErrorMessages.Add("Cart is empty.");
                }
                else
                {
                    ErrorMessages.AddRange(ValidateCartLogoDevelopmentFiles());
                }
            }
            if (Step > 2)
            {
                if (string.IsNullOrEmpty(_cartHeader.ShipViaCode)) ErrorMessages.Add("No Shipping method selected.");
                if (string.IsNullOrEmpty(_cartHeader.ShipViaCode) || !(_cartHeader.FreightOptionKey.HasValue)) ErrorMessages.Add("Please select a shipping method.");
                // The third-party account number is required only when the selected ShipViaCode
                // matches a loaded freight option whose OptionType is "THIRDPARTY". With no
                // freight options loaded, this check never fires.
                if (!string.IsNullOrEmpty(_cartHeader.ShipViaCode) && _freightOptions.Any(x => x.SAPShipVia == _cartHeader.ShipViaCode && x.OptionType == "THIRDPARTY") && string.IsNullOrEmpty(_cartHeader.ThirdPartyAccountNumber))
                {
                    ErrorMessages.Add("Third Party Shipper selected but no shipping information provided.");
                }
            }
            return ErrorMessages;
        }

        /// <summary>
        /// Returns an empty string on success. It returns "Error" when the HTTP call fails, and
        /// otherwise the server's text. Any response text containing "Error" counts as a failure,
        /// and only success reloads the header and raises the events. The code is placed raw in the
        /// URL path.
        /// </summary>
        public async Task<string> ApplyPromoCode(string PromoCode)
        {
            var response = await _httpClient.PostAsync($"/apis/cart/ApplyPromo/{_cartID!.Value}/{PromoCode}", null);
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("Error applying promo code " + response.ReasonPhrase);
                return "Error";
            }
            var responseStr = await response.Content.ReadAsStringAsync() ?? "Error";


            if (!responseStr.Contains("Error"))
            {
                await LoadCartHeader();
                NotifyStateHasChanged();
                NotifyPricingMayHaveChanged();
                return string.Empty;
            }

            return responseStr;
        }

        /// <summary>
        /// Gives an empty WebPromoCode, with its default key, when the request fails or the body is
        /// null. RemovePromoCode relies on that to skip the delete.
        /// </summary>
        public async Task<WebPromoCode> GetPromoCode()
        {
            var response = await _httpClient.GetAsync($"/apis/cart/GetPromo/{_cartID!.Value}");
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("Error getting promo code " + response.ReasonPhrase);
                return new WebPromoCode();
            }

            var promocode = await response.Content.ReadFromJsonAsync<WebPromoCode>();
            return promocode ?? new WebPromoCode();
        }

        /// <summary>
        /// The delete runs only when a promo key above zero exists. The events fire even if the
        /// delete fails.
        /// </summary>
        public async Task RemovePromoCode()
        {
            //try to remove any in web promo table
            var promocode = await GetPromoCode();
            if (promocode.PromoCodeKey > 0)
            {
                var response = await _httpClient.DeleteAsync($"/apis/cart/RemovePromo/{_cartID!.Value}/{promocode.PromoCodeKey}");
                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine("Error removing promo code " + response.ReasonPhrase);
                }
                NotifyStateHasChanged();
                NotifyPricingMayHaveChanged();
            }
        }

        /// <summary>
        /// Clears the freight option, ship-via code and third-party account together, so
        /// VerifyCartCanSubmit asks for shipping again.
        /// </summary>
        public async Task RemoveShipping()
        {
            //remove in header
            _cartHeader.FreightOptionKey = null;
            _cartHeader.ShipViaCode = string.Empty;
            _cartHeader.ThirdPartyAccountNumber = string.Empty;
            await UpdateCartHeader();
        }

        /// <summary>
        /// When IsCust is false the account ID in the path is 0, so the lookup is by sold-to only.
        /// </summary>
        public async Task<List<ShipTo>> GetShipToForSoldTo(string SoldTo, bool IsCust)
        {
            var acctID = IsCust ? _appState.CustomerAccountState.AccountID : 0;
            var response = await _httpClient.GetAsync($"/apis/cart/ShipTos/{acctID}/{SoldTo}");
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine($"Error getting ship tos for acct: {_appState.CustomerAccountState.AccountID} soldto: {SoldTo} reason: {response.ReasonPhrase}");
                return new List<ShipTo>();
            }
            var shipTos = await response.Content.ReadFromJsonAsync<List<ShipTo>>();
            return shipTos ?? new List<ShipTo>();
        }

        /// <summary>
        /// SoldTo must be set on the header before GetCartSAPAcctInfo runs, because that lookup
        /// reads the sold-to from the header. Users who pass the AtLeastSalesRepresentative check
        /// also get the header's SiteID from the account's site info. The save passes true so
        /// pricing listeners are told.
        /// </summary>
        public async Task SetSoldToAccount(string SAPAccount)
        {
            if (string.IsNullOrEmpty(SAPAccount)) return;
            CartHeader.SoldTo = SAPAccount;
            var sapAcctInfo = await GetCartSAPAcctInfo();
            if (sapAcctInfo is not null)
            {
                CartHeader.DistributionValue = sapAcctInfo?.Distribution ?? "";
            }
            var user = (await _authenticationStateProvider.GetAuthenticationStateAsync()).User;
            if (await _authService.AuthorizedFor(user, "AtLeastSalesRepresentative"))
            {
                SiteInfo? siteInfo = null;
                var response = await _httpClient.GetAsync($"/api/SAPAccount/{SAPAccount}/SiteInfo");
                if (response.IsSuccessStatusCode)
                {
                    var siteInfoResp = await response.Content.ReadFromJsonAsync<ApiResponseResult<SiteInfo>?>();
                    if (siteInfoResp is not null && siteInfoResp.Success && siteInfoResp.Result is not null)
                    {
                        siteInfo = siteInfoResp.Result;
                    }
                }
                if (siteInfo is not null)
                {
                    CartHeader.SiteID = siteInfo.SiteId;
                }
            }
            await UpdateCartHeader(true);
        }

        /// <summary>
        /// An empty reason is ignored rather than clearing the field. Saving with true raises the
        /// pricing event on success.
        /// </summary>
        public async Task SetOrderReason(string OrderReason)
        {
            if (string.IsNullOrEmpty(OrderReason)) return;
            CartHeader.OrderReason = OrderReason;
            await UpdateCartHeader(true);
        }

        /// <summary>
        /// Null becomes an empty string. The 20-character limit is not enforced here;
        /// VerifyCartCanSubmit reports it.
        /// </summary>
        public async Task SetPONumber(string PONumber)
        {
            CartHeader.PurchaseOrderNumber = PONumber ?? "";
            await UpdateCartHeader();
        }

        /// <summary>
        /// On failure the previous list is kept. CanShareShip and the third-party check in
        /// VerifyCartCanSubmit read this list.
        /// </summary>
        public async Task SetCartFreightOptions()
        {
            if (!_cartID.HasValue) return;
            var response = await _httpClient.GetAsync($"/apis/cart/FreightOptions/{_cartID.Value}");
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine($"Error getting freight options for cart: {_cartID} reason: {response.ReasonPhrase}");
                return;
            }

            var freightOpts = await response.Content.ReadFromJsonAsync<List<FreightOptionRecord>>();
            _freightOptions = freightOpts ?? new List<FreightOptionRecord>();
        }

        /// <summary>
        /// Re-reads the server header first and writes only if its status is 100. Any other status
        /// is logged and the local header is left unsaved. Missing confirmation emails are filled
        /// from the user's "email" claim, and a null RewardsID is sent as 0. The pricing event
        /// fires only after a successful PUT with pricingMayChange set, and it goes through
        /// AppState's CartState.
        /// </summary>
        public async Task UpdateCartHeader(bool pricingMayChange = false)
        {
            if (!_cartID.HasValue || _cartID == 0m) return;
            var cartHeaderResult = await LoadCartHeader(_cartID);
            if (cartHeaderResult?.CartStatus != 100)
            {
                await App.LogErrorToServer($"Cart header update error - cart id {_cartID} has a {cartHeaderResult?.CartStatus} status.");
                return;
            }

            if (string.IsNullOrEmpty(CartHeader.ConfirmationEmails))
            {
                //get from claims
                var authState = await _authenticationStateProvider.GetAuthenticationStateAsync();
                CartHeader.ConfirmationEmails = authState.User.Claims.FirstOrDefault(x => x.Type == "email")?.Value ?? string.Empty;
            }

            if (!(CartHeader.RewardsID is not null))
            {
                CartHeader.RewardsID = 0;
            }
            var response = await _httpClient.PutAsJsonAsync($"/apis/cart/cart/CartHeader", CartHeader);
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine($"Error updating header for cart: {_cartID.Value} reason: {response.ReasonPhrase}");
                await App.LogErrorToServer($"Error updating header for cart: {_cartID.Value} reason: {response.ReasonPhrase}");
            }
            else if(pricingMayChange)
            {
                _appState.CartState.NotifyPricingMayHaveChanged();
            }
        }

        /// <summary>
        /// Returns an empty list on HTTP failure or a null body, so callers cannot tell an error
        /// from an account with no sold-tos.
        /// </summary>
        public async Task<List<SoldTo>> GetSoldTosForAccount()
        {
            var response = await _httpClient.GetAsync($"/apis/cart/cart/SoldTos/{_appState.CustomerAccountState.AccountID}/{_appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId}");
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine($"Error getting sold tos for account {_appState.CustomerAccountState.AccountID} site {_appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId} reason: {response.ReasonPhrase}");
                return new List<SoldTo>();
            }

            var soldTos = await response.Content.ReadFromJsonAsync<List<SoldTo>>();
            return soldTos ?? new List<SoldTo>();
        }

        /// <summary>
        /// Requests a payment request ID for the header's ShipTo, the current site and the user,
        /// with a cart ID of 0 when none is set. The "-" segment is sent literally. When an ID
        /// comes back, the pay URL is the site's PayUrl with the token appended. An empty request
        /// ID leaves the previous token and URL in place.
        /// </summary>
        public async Task RefreshCartToken()
        {
            var userId = _appState.CustomerAccountState.UserId;
            var response = await _httpClient.GetFromJsonAsync<ApiResponseResult<SSOResp>>($"/apis/SnapAPI/reqID/{_cartHeader.ShipTo}/{_appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId}/-/{userId}/{_cartID.GetValueOrDefault()}");
            if (response is not null && !response.Success)
            {
                Console.WriteLine($"Error getting payment request token {_appState.CustomerAccountState.AccountID} site {_appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId} reason: {response.Message}");
                return;
            }
            var reqIDResp = response.Result;
            if (!string.IsNullOrEmpty(reqIDResp.requestid))
            {
                _cartToken = reqIDResp.requestid;
                var payUrl = await _httpClient.GetStringAsync("/api/Site/PayUrl") ?? string.Empty;
                _payUrl = payUrl + _cartToken;
            }
        }

        /// <summary>
        /// Marks payment verified only when the returned status is exactly "Y". An HTTP failure
        /// resets the flag to false. An unsuccessful wrapper is logged but its Result is still
        /// read, and a null Result counts as unverified.
        /// </summary>
        public async Task VerifyPayment()
        {
            if (!_cartID.HasValue) return;
            var verifyResponse = await _httpClient.PostAsync($"/apis/SnapAPI/verify/cart/{_cartID.GetValueOrDefault()}", null);
            if (!verifyResponse.IsSuccessStatusCode)
            {
                _paymentVerified = false;
                Console.WriteLine($"Error verifying payment for cart id: {_cartID.Value} reason: {verifyResponse.ReasonPhrase}");
                return;
            }

            var verifyRespPackage = await verifyResponse.Content.ReadFromJsonAsync<ApiResponseResult<PayDetailsResp>>();
            if (!verifyRespPackage.Success)
            {
                Console.WriteLine("Error verifying payment: " + verifyRespPackage.Message);
            }
            var verification = verifyRespPackage.Result ?? new PayDetailsResp();
            _paymentVerified = verification.status == "Y";
        }

        /// <summary>
        /// Needs a ShipTo on the header. Returns null on an unsuccessful or empty response.
        /// </summary>
        public async Task<Address?> GetShareShipDefault()
        {
            if (string.IsNullOrEmpty(_cartHeader.ShipTo)) return null;
            var response = await _httpClient.GetFromJsonAsync<ApiResponseResult<Address>>("/api/SSDefault/" + _cartHeader.ShipTo);
            if (response is not null && response.Success && response.Result is not null)
            {
                return response.Result;
            }
            return null;
        }

        /// <summary>
        /// Reasons come from the header's sold-to. If the cart's promo code names an order reason
        /// above zero, that reason is fetched and appended, so the list can hold an entry the
        /// sold-to alone would not offer.
        /// </summary>
        public async Task<List<OrderReason>> GetAvailOrderReasons()
        {
            if (string.IsNullOrEmpty(_cartHeader.SoldTo)) return new List<OrderReason>();
            var response = await _httpClient.GetFromJsonAsync<ApiResponseResult<List<OrderReason>>>("/api/OrderReasons/" + _cartHeader.SoldTo);
            if (response is not null && response.Success && response.Result is not null)
            {
                var reasons = response.Result;
                //if the promo has an order reason, add it to the list
                var promo = await GetPromoCode();
                if (promo.OrderReasonId is not null && promo.OrderReasonId > 0)
                {
                    var promoReasonResponse = await _httpClient.GetFromJsonAsync<ApiResponseResult<OrderReason>>($"/api/OrderReason/{promo.OrderReasonId}");
                    if (promoReasonResponse is not null && promoReasonResponse.Success && promoReasonResponse.Result is not null)
                    {
                        reasons.Add(promoReasonResponse.Result);
                    }
                }
                return reasons;
            }
            return new List<OrderReason>();
        }

        /// <summary>
        /// Uses the account looked up from the header's sold-to and returns an empty string when it
        /// has no payment terms code.
        /// </summary>
        public async Task<string> GetPaymentTerms()
        {
            var sapAcct = await GetCartSAPAcctInfo();
            return sapAcct.TermsOfPaymentCode ?? "";
        }

        /// <summary>
        /// Share-ship needs a cart ID and a loaded freight option with ship-via "VG". It is then
        /// allowed when every component line is at plant "0040". That includes a cart with no
        /// lines, since All on an empty sequence is true.
        /// </summary>
        public async Task<bool> CanShareShip()
        {
            if (_cartID == null) return false;
            var custAcct = _appState.CustomerAccountState.GetCurrentCustomerAccount();
            var shareShipAvailable = _freightOptions.Any(x => x.SAPShipVia == "VG");
            if (!shareShipAvailable) return false;
            var sapAcct = await GetCartSAPAcctInfo();

            int shipCustGrp;
            // The SAP account's CustomerGrp wins when it parses as an int. Otherwise the current
            // customer account's group is used. For example, "20" gives 20, so a mixed-plant cart
            // is still allowed.
            int custGrp = int.TryParse(sapAcct.CustomerGrp, out shipCustGrp) ? shipCustGrp : custAcct.CustomerGroup;
            bool qualifyingPlant = (await GetCartDisplayComponentsAsync(_cartID)).All(x => x.CartLines.All(y => y.Plant == "0040"));
            if (qualifyingPlant)
            {
                return true;
            }
            if (custGrp != 20) return false;

            return true;
        }

        /// <summary>
        /// Builds an address from the header's ship fields and marks it Verified without checking
        /// it.
        /// </summary>
        public Address GetCartAddress()
        {
            if (_cartHeader is null) return null;
            return new Address
            {
                NameOne = _cartHeader.ShipName,
                NameTwo = _cartHeader.ShipName2,
                AddressOne = _cartHeader.ShipAddress1,
                AddressTwo = _cartHeader.ShipAddress2,
                City = _cartHeader.ShipCity, 
                State = _cartHeader.ShipStateRegion, 
                Country = _cartHeader.ShipCountry,
                Zip = _cartHeader.ShipPostalCode,
                IsDrop = _cartHeader.DropShip,
                Verified = true
            };
        }

        private async Task<bool> OrderSim()
        {
            if (!_cartID.HasValue || _cartDisplays.Count < 1) return false;
            try
            {
                var sapAcct = await GetCartSAPAcctInfo();
                var salesOrg = sapAcct.SalesOrganization ?? "0010";
                var response = await _httpClient.GetAsync($"/api/Orders/simulate/{_cartID}/{salesOrg}");
                if (response.IsSuccessStatusCode)
                {
                    var simResponse = await response.Content.ReadFromJsonAsync<ApiResponse>();
                    if (!simResponse.Success)
                    {
                        Console.WriteLine($"Error calling Order Sim for {_cartID} : {simResponse.Message}");
                    }
                    return simResponse.Success;
                } else if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error running OrderSim for {_cartID} : {ex.Message}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Never returns null: it returns an empty SAPCustomerM when the header has no sold-to, the
        /// call fails, or the wrapper reports failure. Callers read its fields directly for that
        /// reason.
        /// </summary>
        private async Task<SAPCustomerM?> GetCartSAPAcctInfo()
        {
            SAPCustomerM sapAcctInfo = new SAPCustomerM();
            if (!string.IsNullOrEmpty(_cartHeader.SoldTo))
            {
                var response = await _httpClient.GetAsync($"/api/SAPAccount/{_cartHeader.SoldTo}");
                if (response.IsSuccessStatusCode)
                {
                    var sapAcctInfoResp = await response.Content.ReadFromJsonAsync<ApiResponseResult<SAPCustomerM>?>();
                    if (sapAcctInfoResp is not null && sapAcctInfoResp.Success && sapAcctInfoResp.Result is not null)
                    {
                        sapAcctInfo = sapAcctInfoResp.Result;
                    }
                }
            }
            return sapAcctInfo ?? new SAPCustomerM();
        }

        /// <summary>
        /// Works on the display list as last loaded, not on server data. Each development form is
        /// checked on its own, so one display can add several messages. Each message is prefixed
        /// with that display's material-color.
        /// </summary>
        public List<string> ValidateCartLogoDevelopmentFiles()
        {
            List<string> errors = new List<string>();
            var cartDisplaysWithLogoDevForms = CartDisplays
                .Where(x => x.LogoDevelopmentForms.Any())
                .Select(x => new { MaterialColor = x.Material + x.Color, LogoDevForms = x.LogoDevelopmentForms.ToList() })
                .ToList();
            foreach (var cartDisplay in cartDisplaysWithLogoDevForms)
            {
                var materialColor = cartDisplay.MaterialColor;
                var logoDevelopmentForms = cartDisplay.LogoDevForms;
                foreach (var logoDevelopmentForm in logoDevelopmentForms)
                {
                    //If a file has been saved, check if it is a Image file type
                    bool hasImage = logoDevelopmentForm.HasImageFile();
                    // An image file needs both Preferred Size and Principal Requirement; each
                    // missing one adds its own message.
                    if (hasImage)
                    {
                        //If the file has an Image file type, Size and PrincipalRequirement has to not be a null value
                        if (!(logoDevelopmentForm.Size is not null))
                        {
                            errors.Add($"For {materialColor} Logo Development Form: Preferred Size cannot be empty when the logo file is an image file type.");
                        }
                        if (!(logoDevelopmentForm.PrincipalRequirement is not null))
                        {
                            errors.Add($"For {materialColor} Logo Development Form: Principal/Most Important Requirement cannot be empty when the logo file is an image file type.");
                        }
                    }
                    else
                    {
                        //If uploaded file is not an embroidery type, return error
                        if (!logoDevelopmentForm.HasEmbroideryFile())
                        {
                            // No embroidery file: an empty file name means nothing was uploaded,
                            // while a non-empty one means the file type was not accepted.
                            if (string.IsNullOrEmpty(logoDevelopmentForm.LogoFileName))
                            {
                                errors.Add($"For {materialColor} Logo Development Form: A logo embroidery or image file must be uploaded.");
                            }
                            else
                            {
                                errors.Add($"For {materialColor} Logo Development Form: The provided logo file does not match our approved upload types. Please upload a different logo file.");
                            }
                        }
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// Recreates a past order in the cart, one display per material-color group of its details.
        /// Availability for every detail starts loading before the current displays are reloaded,
        /// so the two overlap. Each display is saved without a reload, and the list is reloaded
        /// once at the end.
        /// </summary>
        public async Task ReOrder(string orderNumber)
        {
            var response = await _httpClient.GetAsync($"/apis/orderhistory/OrderDetails/{orderNumber}");
            if (!response.IsSuccessStatusCode) return;
            var orderResponse = await response.Content.ReadFromJsonAsync<DetailedOrder>();
            if (orderResponse is null) return;
            var reorderAvailabilityTask = GetReOrderAvailabilities(orderResponse.Details);
            Dictionary<string, int> reorderAvailability = null;
            var detailGroups = orderResponse.Details.GroupBy(x => x.Material + x.Color);

            await LoadCartDisplays();
            foreach(var detailGroup in detailGroups)
            {
                Console.WriteLine("REORDER - Starting " + detailGroup.Key);
                var display = _cartDisplays.FirstOrDefault(x => x.Material + x.Color == detailGroup.Key);

                // The order's logos are changed in place and marked for reorder. Empty notes get a
                // "{MaterialColor}: " prefix so they follow the same notes rule as ApplyCartLogos.
                var cartDisplayLogos = detailGroup.First().Logos.Select(x =>
                {
                    x.CartID = this.CartID.GetValueOrDefault();
                    x.LogoField2 = "R"; //Marked as reorder
                    if (string.IsNullOrEmpty(x.Notes))
                    {
                        x.Notes = $"{x.MaterialColor}: ";
                    }
                    return x;
                }).ToList();

                // An existing display is reused only when its logos match the order's logos in
                // count and by LineLogo's Contains equality. Otherwise a new display is requested
                // with the logos as JSON, or an empty string when there are none.
                if (display is null || display.Logos.Count != cartDisplayLogos.Count || !display.Logos.All(cartDisplayLogos.Contains))
                {
                    var serializedLogos = cartDisplayLogos.Any() ? JsonSerializer.Serialize(cartDisplayLogos) : "";
                    display = await this.GetNewCartDisplay(detailGroup.Key, serializedLogos);
                }

                // The availability task is awaited once, on the first group, and its dictionary is
                // reused for every later group.
                if (reorderAvailability is null) reorderAvailability = await reorderAvailabilityTask;

                foreach (var detail in detailGroup)
                {
                    foreach (var (size, qty) in detail.QtyTable)
                    {
                        //if avail can't handle all, just take what is available
                        var newQtyEntryKey = $"{detailGroup.Key}_{size}_{detail.Plant}";
                        // Quantities already in the display are added to the reordered ones, then
                        // capped by availability. For example, 2 in the cart plus 3 ordered
                        // against 4 available gives 4. A key missing from availability counts as
                        // 0, which sets that size to 0.
                        var totalRequested = display.QtyTable.GetValueOrDefault(size, 0) + qty; //What the user originally requested when they made this order
                        var numberAvailable = reorderAvailability.GetValueOrDefault(newQtyEntryKey, 0); //what is supposedly available onsite right now
                        var numberToAssign = Math.Min(totalRequested, numberAvailable);

                        //Set Qtys in qty table
                        display.QtyTable[size] = numberToAssign;

                        //Update new qty table
                        display.NewQtyTable.RemoveAll(x => x.StartsWith(newQtyEntryKey));
                        // Any previous entry for this material, size and plant is removed first. A
                        // zero quantity leaves no entry at all.
                        if(numberToAssign >  0)
                        {
                            display.NewQtyTable.Add($"{newQtyEntryKey}_{numberToAssign}");
                        }
                    }
                }
                //save display
                await SaveCartDisplay(display, reload: false);
                Console.WriteLine($"REORDER - Saved {display.Material}{display.Color}({display.CartDisplayID})");
            }
            Console.WriteLine("REORDER - Reloading displays");
            await LoadCartDisplays();
            return;
        }

        /// <summary>
        /// Starts one availability request per order detail in parallel and flattens the results.
        /// Quantities are summed under keys "{Material}_{Size}_{Plant}", which is the key shape
        /// ReOrder looks up.
        /// </summary>
        private async Task<Dictionary<string, int>> GetReOrderAvailabilities(List<OrderItemDetail> orderDetails)
        {
            return (await Task.WhenAll(orderDetails.Select(x => GetOrderedAvailForPlant(x.Material + x.Color, x.Plant))))
                                .SelectMany(x => x)
                                .GroupBy(x => $"{x.Material}_{x.Size}_{x.Plant}")
                                .ToDictionary(x => x.Key, x => x.Sum(a => (int)a.AvailableQty));
        }

        /// <summary>
        /// A failed request gives an empty list, so that plant's sizes count as unavailable.
        /// </summary>
        private async Task<List<OrderedAvailItem>> GetOrderedAvailForPlant(string MaterialColor, string Plant)
        {
            var avail = new List<OrderedAvailItem>();
            var response = await _httpClient.GetAsync($"/api/Availability/{MaterialColor}/{Plant}");
            if (response.IsSuccessStatusCode)
            {
                avail = await response.Content.ReadFromJsonAsync<List<OrderedAvailItem>>() ?? new List<OrderedAvailItem>();
            }
            return avail;
        }

        /// <summary>
        /// Returns 0 for a missing cart ID or a cancelled token. Any other non-success status
        /// throws a plain Exception, which is not caught here.
        /// </summary>
        public async Task<decimal> GetCartDisplayTotalPriceAsync(decimal? CartID, int CartDisplayID,CancellationToken cancelToken)
        {
            try
            {
                if (!CartID.HasValue) return 0M;
                var response = await _httpClient.GetAsync($"/apis/cart/cart/pricing/{CartID.Value}?CartDisplayID={CartDisplayID}", cancelToken);
                if (response.IsSuccessStatusCode)
                {
                    var pricing = await response.Content.ReadFromJsonAsync<Pricing>(cancellationToken: cancelToken);
                    return pricing.SubTotal;
                }
                throw new Exception();
            }
            catch(OperationCanceledException)
            {
                return 0M;
            }
        }
        
        /// <summary>
        /// Returns an empty Pricing when there is no cart ID, the display ID is 0 (an unsaved
        /// display), or the token is cancelled. Other HTTP failures throw to the caller.
        /// </summary>
        public async Task<Pricing> GetCartDisplayPrice(decimal? CartID, int CartDisplayID, Models.CartDisplayPricingDTO CartDisplayDTO, CancellationToken cancelToken)
        {
            try
            {
                if (!CartID.HasValue || CartDisplayID == 0)
                    return new Pricing();

                var response = await _httpClient.PostAsJsonAsync($"/apis/cart/cart/pricing/{CartID.Value}/{CartDisplayID}", CartDisplayDTO, cancelToken);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadFromJsonAsync<Pricing>(cancellationToken: cancelToken);
                }
                throw new Exception();
            }
            catch (OperationCanceledException)
            {
                return new Pricing();
            }
        }

        /// <summary>
        /// Gets an SSO token for the account and site and appends it to the site's PaySSOUrl.
        /// Returns an empty string when the wrapper reports failure or the token is empty.
        /// </summary>
        public async Task<string> MakePaymentClick()
        {
            var response = await _httpClient.GetFromJsonAsync<ApiResponseResult<SSOResp>>($"/apis/SnapAPI/ssoToken/{_appState.CustomerAccountState.AccountID}/{_appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId}");
            var ssoUrl = string.Empty;
            if (response is not null && !response.Success)
            {
                Console.WriteLine($"Error getting payment request token {_appState.CustomerAccountState.AccountID} site {_appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId} reason: {response.Message}");
            }
            else
            {
                var resp = response.Result;
                if (!string.IsNullOrEmpty(resp.token))
                {
                    var payUrl = await _httpClient.GetStringAsync("/api/Site/PaySSOUrl");
                    ssoUrl = payUrl + resp.token;
                }
            }
            return ssoUrl;
        }

        public void Dispose()
        {
            // Detaches the handler stored by InitializeAsync. If InitializeAsync never ran the
            // field is null, and removing a null delegate from an event has no effect.
            _appState.CustomerAccountState.OnCustomerAccountChanged -= _onCustomerAccountChanged;
        }
    }
}
