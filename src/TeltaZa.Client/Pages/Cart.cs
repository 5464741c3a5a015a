/*
 * Cart checkout page, a Blazor component that builds its render tree by hand and leads the user
 * through four accordion steps: account selection, cart items, shipping and order type, then
 * checkout with summary and payment. Most state lives in the shared _appState.CartState. The page
 * subscribes to its change event, and each change runs CartChangeHandler, which reloads the
 * header, the rep and sold-to account lists and the cart summary. Choosing a rep reloads sold-tos,
 * choosing a sold-to loads ship-tos, and choosing a ship-to fetches its address and saves it into
 * the cart header. Each ValidateStepN asks CartState to check its step and either opens the next
 * panel or resets that step and every later one.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using TeltaZa.Client.Code;
using TeltaZa.Client.Shared.Cart;
using TeltaZa.Shared.Authorization;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Orders;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using TeltaZa.Shared.Models.Addresses;
using TeltaZa.Client.Shared.Cart.Logo;
using TeltaZa.Shared.Models.General;
using TeltaZa.Client.Shared.General;
using TeltaZa.Client.Shared.Ordering;
using System.Globalization;
using System.Text.Json;
using System.Net.Http.Json;
using TeltaZa.Client.Shared;

namespace TeltaZa.Client.Pages
{
	/// <summary>
	/// Requires an authenticated user. The optional Action segment puts the page into a status-only
	/// mode in both BuildRenderTree and CartChangeHandler.
	/// </summary>
	[Authorize]
	[Route("/Cart")]
	[Route("/Cart/{Action}")]
	public class Cart : ComponentBase, IAsyncDisposable
	{
		/// <summary>
		/// Cascaded from a modal provider above this page; OpenAccountAddressBook uses it to open
		/// the address book dialogs.
		/// </summary>
		[CascadingParameter]
		public IModalService Modal { get; set; }

		#region Injections
			/// <summary>
			/// Receives the view-cart, begin-checkout, shipping-info and payment-info events sent
			/// from this page.
			/// </summary>
			[Inject]
			private Analytics analytics { get; set; }

			[Inject]
			private IToastService toastService { get; set; }  

			[Inject]
			private IJSRuntime js { get; set; }

			[Inject] 
			private NavigationManager Navigator { get; set; }

			[Inject] 
			private IAuthorizationService authService { get; set; }

			/// <summary>
			/// Queried for the current user whenever a policy or role check is made; authStateInfo
			/// caches one result of it.
			/// </summary>
			[Inject]
			private AuthenticationStateProvider _authState { get; set; }

			/// <summary>
			/// Shared application state: CartState holds the cart header and displays and makes the
			/// cart calls, and CustomerAccountState supplies the signed-in customer account and
			/// account id.
			/// </summary>
			[Inject] 
			private AppState _appState { get; set; }

			/// <summary>
			/// Used directly for the cart summary, rep list, sold-to account lists and ship-to
			/// address endpoints; the other cart calls go through CartState.
			/// </summary>
			[Inject]
			private HttpClient _httpClient { get; set; }
		#endregion
		#region Parameters
			/// <summary>
			/// Optional route segment. Empty renders the checkout steps, "VerifyPayment" and
			/// "OnAccount" render only a status line, and any other non-empty value renders
			/// nothing.
			/// </summary>
			[Parameter] 
			public string Action { get; set; } = string.Empty;
		#endregion
		#region Property Setters
			/// <summary>
			/// Refreshed in CartChangeHandler; FetchRepAccountsAsync returns at once while it is
			/// null or has no SiteId.
			/// </summary>
			private CustomerAccount UserAccount = new();
			/// <summary>
			/// Rebuilt by FetchRepAccountsAsync, always starting with two placeholder entries ahead
			/// of any fetched reps.
			/// </summary>
			private List<RepAccount> RepAccounts = new();
			/// <summary>
			/// Sold-to choices for the Main Account dropdown, filled and given a default pick by
			/// FetchSAPAccountsAsync.
			/// </summary>
			private List<SAPAccount> SAPAccounts = new();
			/// <summary>
			/// Display address built from the chosen sold-to account's fields in
			/// SetSAPAccountAsync.
			/// </summary>
			private Address SAPAddress = new();
			/// <summary>
			/// Ship-to choices for the currently selected sold-to, loaded by FetchShipTos.
			/// </summary>
			private List<ShipTo> ShipTos = new();
			/// <summary>
			/// Address fetched for the selected ship-to. ValidateStep2 and FreightChangeHandler
			/// fall back to it when no other shipping address applies.
			/// </summary>
			private Address ShipAddress = new();
			/// <summary>
			/// The address actually written into the cart header by UpdateCartAddress and shown in
			/// the shipping step. It can hold the ship-to address, an address book pick, a
			/// share-ship default or a hand edit, and becomes empty when the VG ship-via is chosen
			/// without share ship.
			/// </summary>
			private Address DropShipAddress = new();
			/// <summary>
			/// Classification handed to the freight component whenever DropShipAddress has none of
			/// its own.
			/// </summary>
			private string AddressClassification = "U";
			/// <summary>
			/// Snapshot of CartState.CartDisplays taken in CartChangeHandler. It gates the Empty
			/// Cart button and the payment component, while the item list itself reads CartState
			/// directly.
			/// </summary>
			private IReadOnlyList<CartDisplay> cartDisplays;
			private IReadOnlyList<ExtranetCartLine> cartLines;
			/// <summary>
			/// Local reference to CartState.CartHeader, reassigned after each header load or update
			/// so rendering and the ShipTo and SoldTo comparisons see the latest header.
			/// </summary>
			private ExtranetCartHeader cartHeader = new();
			/// <summary>
			/// Order types for the current sold-to. Loaded only once the header has a SoldTo or
			/// right after a sold-to is set; otherwise the previous list stays.
			/// </summary>
			private List<OrderReason> orderReasons = new();
			/// <summary>
			/// Passed to the payment component and reloaded each time a different sold-to is
			/// applied.
			/// </summary>
			private string PaymentTerms = string.Empty;
			/// <summary>
			/// Description of the chosen freight option, updated both by FreightDescChanged from
			/// the freight component and by FreightChangeHandler. It appears in the step 3 summary
			/// and goes out with the shipping analytics event.
			/// </summary>
			private string freightDesc = string.Empty;
			public bool ReloadHeaderDependents { get; set; } = false;
			/// <summary>
			/// Customer account id from CustomerAccountState; while it is null the rep list is not
			/// fetched.
			/// </summary>
			private int? AccountId;
			/// <summary>
			/// While true, a spinner replaces the rep dropdown.
			/// </summary>
			private bool RepAccountIsLoading = false;
			private RepAccount? _currentRepAccount;
			/// <summary>
			/// Assigning starts SetRepAccountAsync without awaiting it, so the backing field
			/// changes at once and the sold-to reload carries on after the setter has returned.
			/// </summary>
			private RepAccount? CurrentRepAccount
			{
				get { return _currentRepAccount; }
				set 
				{ 
					SetRepAccountAsync(value);
				}
			}
			private bool SAPAccountIsLoading = false;
			private SAPAccount? _currentSAPAccount;
			/// <summary>
			/// Order type shown in the step 3 summary; an empty instance when no listed reason
			/// matches.
			/// </summary>
			private OrderReason selectedOrderReason = new();
			/// <summary>
			/// Assigning starts SetSAPAccountAsync without awaiting it. The backing field changes
			/// only when the new account has a non-empty SAPNumber that differs from the current
			/// one, so a blank or repeated pick leaves everything as it was.
			/// </summary>
			private SAPAccount? CurrentSAPAccount
			{
				get { return _currentSAPAccount; }
				set 
				{ 
					SetSAPAccountAsync(value);
				}
			}
			private bool ShipToIsLoading = false;
			private ShipTo? _currentShipTo;
			/// <summary>
			/// The setter stores the value alone, without the address and header updates of
			/// SetShipToAccountAsync; the dropdown sends picks through SetShipToAccountAsync
			/// instead.
			/// </summary>
			private ShipTo? CurrentShipTo
			{
				get { return _currentShipTo; }
				set 
				{ 
					_currentShipTo = value;
				}
			}
			/// <summary>
			/// When share ship is possible, true switches the address book back to the account's
			/// own book and stops ValidateStep2 from applying the share-ship default.
			/// </summary>
			private bool useAccountAddress = false;
			/// <summary>
			/// Toggles the fast entry panel in the item step.
			/// </summary>
			private bool showQuickAdd = false;
			/// <summary>
			/// Totals from the CartSummary endpoint. It stays null until the first successful load
			/// and keeps its last value when a later load fails.
			/// </summary>
			private CartSummaryData? cartSummaryData;
			/// <summary>
			/// Set from CartState.CanShareShip and from the freight component's SetShareShip. When
			/// true, the shared address book is offered and the Use Account Address Book checkbox
			/// may appear.
			/// </summary>
			private bool canShareShip = false;
			/// <summary>
			/// Cascaded as an unnamed bool value to the controls in the shipping panel.
			/// </summary>
			private bool isFreightEditing = false;
			/// <summary>
			/// Sent as Lock to the address editor and hides the account-book checkbox. It is set
			/// when the VG ship-via is chosen or a share-ship address is applied, and cleared when
			/// a new ship-to address loads.
			/// </summary>
			private bool lockAddressEdit = false;

			/// <summary>
			/// Cached in OnInitializedAsync and read for the role claim in FetchShipTos; fetched
			/// again wherever it is still null.
			/// </summary>
			private AuthenticationState? authStateInfo { get; set; }

		#endregion

		#region Child Component Refs
			/// <summary>
			/// References captured from the render tree. freightComp and PromoCodeComp exist once
			/// the shipping panel has rendered, paymentComp only while the cart snapshot has lines,
			/// and AddressEditComponent only while step 3 is the open step.
			/// </summary>
			protected PaymentComponent paymentComp;
			protected FreightOptionComponent freightComp;
			protected EditAddressComponent AddressEditComponent;
			protected PromoCodeCartComponent PromoCodeComp;
		#endregion

		#region Step Controls
			/// <summary>
			/// Each step has a pair of flags. Validated marks the step passed and decides which
			/// collapse panel is open. SummaryShow reveals the header button that shows the step
			/// summary and reopens the step for editing.
			/// </summary>
			private bool step1SummaryShow = false;
			private bool step1Validated = false;

			private bool step2SummaryShow = false;
			private bool step2Validated = false;

			private bool step3SummaryShow = false;
			private bool step3Validated = false;

			/// <summary>
			/// Disables Continue to Payment while the address editor has focus or the last edit
			/// came back unverified.
			/// </summary>
			private bool addressEditing = false;
		#endregion

		#region Event Handlers
			/// <summary>
			/// Adds one new cart display through CartState for each selected entry, then closes the
			/// fast entry panel. An empty list only closes the panel.
			/// </summary>
			private void OnQuickAddHandler(List<string> selected)
			{
				selected.ForEach(x => 
				{ 
					_appState.CartState.GetNewCartDisplay(x);
				});
				showQuickAdd = false;
				StateHasChanged();
			}
		#endregion

		#region Overrides
			/// <summary>
			/// Clears the pricing-loaded flag until CartChangeHandler finishes, subscribes to cart
			/// changes so every later change reloads this page's data, and caches the auth state.
			/// DisposeAsync removes the subscription.
			/// </summary>
			protected override async Task OnInitializedAsync()
			{
				_appState.CartState.CartPagePricingParametersLoaded = false;
				_appState.CartState.OnCartStateChangedAsync += CartChangeHandler;
				authStateInfo = await _authState.GetAuthenticationStateAsync();
			}

			private bool Initialized = false;
			/// <summary>
			/// Checked after every render because CartState may finish initializing after this page
			/// first renders. The first full load waits until CartState is ready and holds a saved
			/// cart (CartID above zero); once Initialize has set the flag, this branch does not run
			/// again.
			/// </summary>
			protected override async Task OnAfterRenderAsync(bool firstRender)
			{
				
				if (!Initialized && _appState.CartState.Initialized && _appState.CartState.CartHeader.CartID > 0)
				{
					await Initialize();
					// Initialized is already true at this point, so CartChangeHandler does not
					// report the view. This branch reports it instead (with no summary when a
					// verified payment has already left for the order summary).
					await CartChangeHandler();
					// A summary that failed to load, or a handler that returned early, is reported
					// as a subtotal of 0.
					analytics.TrackViewCartEvent(cartSummaryData?.ProductSubTotal ?? 0);
				}
			}
		#endregion

		#region Helpers
			/// <summary>
			/// Seeds DropShipAddress from the address already stored on the cart, or an empty
			/// address when GetCartAddress returns null, then sets the flag that keeps both
			/// OnAfterRenderAsync and CartChangeHandler from repeating this.
			/// </summary>
			private async Task Initialize()
			{
				DropShipAddress = _appState.CartState.GetCartAddress() ?? new();
				Initialized = true;
			}

		#endregion

		#region Handlers
			/// <summary>
			/// Raised by the start date picker. It takes the header CartState now holds and reloads
			/// the summary so the totals follow the new date.
			/// </summary>
			public async Task StartDateChangedHandler()
			{
				cartHeader = _appState.CartState.CartHeader;
				await LoadCartSummary();
			}

			private bool InitialLoadFinished = false;

			/// <summary>
			/// Full reload, run on each cart state change and on the first render after CartState
			/// is ready. The header is loaded before the rep and sold-to fetches because
			/// FetchSAPAccountsAsync reads cartHeader.SoldTo and ShipTo to choose its default
			/// account. The pricing flag is set only after the summary has loaded.
			/// </summary>
			public async Task CartChangeHandler()
			{
				bool reportViewStats = false;
				// When CartState raises a change before the first render has initialized the page,
				// this call initializes it and takes over reporting the cart view.
				if (!Initialized)
				{
					await Initialize();
					reportViewStats = true;
				}
				if (!string.IsNullOrEmpty(Action))
				{
					// On return from payment, the cart payment is verified. On success the user
					// goes to the order summary, and no cart data is reloaded here.
					if (Action == "VerifyPayment" && _appState.CartState.CartID > 0)
					{
						await _appState.CartState.VerifyPayment();
						if (_appState.CartState.PaymentVerified)
						{
							Navigator.NavigateTo("/OrderSummary");
							return;
						}

					}
				}

				UserAccount = _appState.CustomerAccountState.GetCurrentCustomerAccount();
				AccountId = _appState.CustomerAccountState.AccountID;

				await _appState.CartState.LoadCartHeader();
				cartHeader = _appState.CartState.CartHeader;
				cartDisplays = _appState.CartState.CartDisplays;

				await FetchRepAccountsAsync();
				await FetchSAPAccountsAsync();

				// Order reasons depend on the sold-to, so they are fetched only when the header
				// has one.
				if (!string.IsNullOrEmpty(cartHeader.SoldTo))
				{
					orderReasons = await _appState.CartState.GetAvailOrderReasons();
				}

				await LoadCartSummary();
				_appState.CartState.CartPagePricingParametersLoaded = true;
				StateHasChanged();
				
				if (reportViewStats){analytics.TrackViewCartEvent(cartSummaryData.ProductSubTotal.GetValueOrDefault());}
			}

			/// <summary>
			/// Fetches totals for the current CartID. cartSummaryData is replaced only when the
			/// HTTP status is a success and the response's Success flag is set. A failure status or
			/// a false flag leaves the old data without a message; only an exception shows the
			/// error toast. No render is triggered here.
			/// </summary>
			public async Task LoadCartSummary()
			{
				try{
					var result = await _httpClient.GetAsync($"/apis/cart/cart/{_appState.CartState.CartID}/CartSummary");
					if(result.IsSuccessStatusCode)
					{
						var apiResult = await result.Content.ReadFromJsonAsync<ApiResponseResult<CartSummaryData>>();
						if(apiResult.Success)
						{
							cartSummaryData = apiResult.Result;
						}
					}
				}
				catch(Exception)
				{
					toastService.ShowError("Error loading cart summary");
				}
			}

			public void OnCompleteHandler()
			{
				showQuickAdd = false;
			}

			/// <summary>
			/// Stores the chosen rep and reloads the sold-to accounts for it. A rep without an
			/// SAPAccountNumber, which may include either placeholder entry, leads
			/// FetchSAPAccountsAsync to use the first sold-to of the customer account.
			/// </summary>
			private async void SetRepAccountAsync(RepAccount RepAccount)
			{
				_currentRepAccount = RepAccount;
				await FetchSAPAccountsAsync();
				
			}
			/// <summary>
			/// Rebuilds the rep list. It clears SAPAccounts, seeds two placeholders, then appends
			/// reps from the CRM endpoint. Users meeting AtLeastCustomerService send an empty id
			/// with only the SiteID; everyone else sends their own AccountId. When the account, its
			/// id or its SiteId is missing, it returns before touching any list.
			/// </summary>
			private async Task FetchRepAccountsAsync()
			{
				if (UserAccount == null || !AccountId.HasValue || string.IsNullOrEmpty(UserAccount.SiteId)) return;
				RepAccountIsLoading = true;
				SAPAccounts = new();
				// The first placeholder is blank, and the second sets only RepName to Employee
				// Order.
				RepAccounts = new() { new(), new() { RepName = "Employee Order"} }; 
				var User = (await _authState.GetAuthenticationStateAsync()).User;
				var SiteId = _appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId;    
				if(authStateInfo == null)
				{
					authStateInfo = await _authState.GetAuthenticationStateAsync();
				}
				List<RepAccount>? response;
				if (await authService.AuthorizedFor(User, "AtLeastCustomerService"))
				{
					response = await _httpClient.GetFromJsonAsync<List<RepAccount>>($"/apis/crm/RepAccount?id=&SiteID={SiteId}");
				}
				else
				{
					response = await _httpClient.GetFromJsonAsync<List<RepAccount>>($"/apis/crm/RepAccount?id={AccountId}&SiteID={SiteId}");
				}

				// A null or empty response leaves only the two placeholders, because the lifted
				// comparison with null is false.
				if (response?.Count > 0) 
				{
					RepAccounts.AddRange(response);
				}
				
				RepAccountIsLoading = false;
				StateHasChanged();
			}

			/// <summary>
			/// Applies a newly chosen sold-to; null, blank or unchanged picks return at once. Any
			/// promo code is removed first when the new SAPNumber differs from the header's ShipTo.
			/// Loading ship-tos also sets the ship-to and saves the cart address. The sold-to is
			/// then recorded on the cart before order reasons and payment terms are read, since
			/// both are fetched for it.
			/// </summary>
			private async void SetSAPAccountAsync(SAPAccount? SAPAccount)
			{
				if(SAPAccount == null || string.IsNullOrEmpty(SAPAccount.SAPNumber) || _currentSAPAccount?.SAPNumber == SAPAccount.SAPNumber)
					return;
				if (cartHeader.ShipTo != SAPAccount.SAPNumber)
				{
					await _appState.CartState.RemovePromoCode();
				}
				_currentSAPAccount = SAPAccount;
				SAPAddress = new()
				{
					NameOne = SAPAccount.AccountName,
					NameTwo = SAPAccount.CoName,
					AddressOne = SAPAccount.Address1,
					AddressTwo = SAPAccount.Address2,
					City = SAPAccount.City,
					State = SAPAccount.State,
					Zip = SAPAccount.PostalCode,
					Country = SAPAccount.CountryCode
				};
				await FetchShipTos();
				await _appState.CartState.SetSoldToAccount(SAPAccount.SAPNumber);
				orderReasons = await _appState.CartState.GetAvailOrderReasons();
				PaymentTerms = await _appState.CartState.GetPaymentTerms();
				// paymentComp stays null until the checkout panel has rendered it, so the refresh
				// is skipped before then.
				paymentComp?.Refresh();

				StateHasChanged();
			}
			/// <summary>
			/// Builds the sold-to list and picks the current entry. Users under the UserOnly policy
			/// get their orderable customer accounts plus the current account when it is orderable.
			/// All others get AccountAccess results keyed by the header SoldTo when no rep is
			/// chosen, by the customer's first sold-to when the rep has no account number, or by
			/// the rep's account number.
			/// </summary>
			private async Task FetchSAPAccountsAsync()
			{
				SAPAccountIsLoading = true;
				if (await authService.AuthorizedFor((await _authState.GetAuthenticationStateAsync()).User, "UserOnly"))
				{
					SAPAccounts = _appState.CustomerAccountState.CustomerAccounts.Where(x => x.AllowOrder).Select(x => new SAPAccount() { AccountName = x.Name, SAPNumber = x.SAPCustomerNumber }).ToList();

					var SAPAccount = _appState.CustomerAccountState.GetCurrentCustomerAccount();
					if (SAPAccount.AllowOrder)
					{
						SAPAccounts.Add(new() { AccountName = SAPAccount.Name, SAPNumber = SAPAccount.SAPCustomerNumber });
					}
				}
				else
				{
					if (CurrentRepAccount == null && !string.IsNullOrEmpty(cartHeader?.SoldTo))
					{
						SAPAccounts = await _httpClient.GetFromJsonAsync<List<SAPAccount>>($"/apis/crm/AccountAccess/Accounts?id={cartHeader.SoldTo}");
					}
					else if(string.IsNullOrEmpty(CurrentRepAccount?.SAPAccountNumber))
					{
						var soldTo = (await _appState.CartState.GetSoldTosForAccount()).FirstOrDefault();
						if (soldTo != null)
						{
							SAPAccounts = await _httpClient.GetFromJsonAsync<List<SAPAccount>>($"/apis/crm/AccountAccess/Accounts?id={soldTo.SoldToNumber}");
						}
					}
					else
					{
						SAPAccounts = await _httpClient.GetFromJsonAsync<List<SAPAccount>>($"/apis/crm/AccountAccess/Accounts?id={CurrentRepAccount.SAPAccountNumber}");
					}
				}
				// Falls back to the accounts keyed by the header ShipTo when the list is null,
				// empty, or made up only of numbers starting with "00020". Because an empty list
				// has no other entries, it always takes this fallback, even when the header has no
				// ShipTo.
				if (SAPAccounts == null || ((SAPAccounts.Count == 0 && !string.IsNullOrEmpty(cartHeader?.ShipTo)) || SAPAccounts.Where(x => !x.SAPNumber.StartsWith("00020")).Count() == 0))
				{
					SAPAccounts = await _httpClient.GetFromJsonAsync<List<SAPAccount>>($"/apis/crm/AccountAccess/Accounts?id={cartHeader.ShipTo}");
				}
				if(SAPAccounts != null && SAPAccounts.Count > 0)
				{
					// With more than one account, a blank entry is appended so the dropdown offers
					// an empty choice.
					if(SAPAccounts.Count > 1) 
						{
							SAPAccounts.Add(new());
						}
					// Entries whose SAPNumber starts with "00020" are dropped, and the rest are
					// sorted by account name.
					SAPAccounts = SAPAccounts.Where(x => !x.SAPNumber.StartsWith("00020")).OrderBy(x => x.AccountName).ToList();
					// Default pick order: the header's SoldTo if it is listed, then the current
					// customer's SAP number, then the first entry after sorting. Assigning through
					// the setter means a different account runs SetSAPAccountAsync.
					if (!string.IsNullOrEmpty(cartHeader?.SoldTo) && SAPAccounts.Any(x => x.SAPNumber == cartHeader.SoldTo))
					{
						CurrentSAPAccount = SAPAccounts.FirstOrDefault(x => x.SAPNumber == cartHeader.SoldTo);
					}
					else if(SAPAccounts.Any(x => x.SAPNumber == _appState.CustomerAccountState.GetCurrentCustomerAccount().SAPCustomerNumber))
					{
						CurrentSAPAccount = SAPAccounts.FirstOrDefault(x => x.SAPNumber == _appState.CustomerAccountState.GetCurrentCustomerAccount().SAPCustomerNumber);
					} else {
						CurrentSAPAccount = SAPAccounts.FirstOrDefault();
					}
				}

				SAPAccountIsLoading = false;
				StateHasChanged();
			}

			/// <summary>
			/// Loads ship-tos for the selected sold-to and picks the header's ShipTo if it is in
			/// the list, otherwise the first one. With no sold-to selected, only the spinner flag
			/// is toggled.
			/// </summary>
			private async Task FetchShipTos()
			{
				ShipToIsLoading = true;
				StateHasChanged();
				if (!String.IsNullOrEmpty(CurrentSAPAccount?.SAPNumber))
				{
					if(authStateInfo == null)
					{
						authStateInfo = await _authState.GetAuthenticationStateAsync();
					}
					// Only the first claim of type "role" is checked, and it must equal
					// "Customer".
					var isCustomer = authStateInfo.User.Claims.FirstOrDefault(x => x.Type == "role")?.Value == "Customer";
					var CurrentAccount = _appState.CustomerAccountState.GetCurrentCustomerAccount();
					// A Customer whose selected sold-to starts with "00010" queries with their own
					// customer number instead. Example: a Customer picking such a sold-to sends
					// CurrentAccount.SAPCustomerNumber, while a non-customer picking the same
					// entry sends the picked number.
					var SAPNumber = isCustomer && CurrentSAPAccount.SAPNumber.StartsWith("00010") ? 
									CurrentAccount.SAPCustomerNumber : CurrentSAPAccount.SAPNumber;
					ShipTos = await _appState.CartState.GetShipToForSoldTo(SAPNumber, isCustomer);
					if(!string.IsNullOrEmpty(cartHeader.ShipTo) && ShipTos != null && ShipTos.Any(x => x.ShipToNumber == cartHeader.ShipTo))
					{
						await SetShipToAccountAsync(ShipTos.FirstOrDefault(x => x.ShipToNumber == cartHeader.ShipTo));
					} else {
						// An empty list gives null here, which SetShipToAccountAsync ignores.
						await SetShipToAccountAsync(ShipTos.FirstOrDefault());
					}
				}
				ShipToIsLoading = false;
				StateHasChanged();
			}

			/// <summary>
			/// Applies a chosen ship-to and ignores null, blank or unchanged picks. It writes the
			/// number to the header, clears shipping, then fetches the ship-to's address. On a
			/// successful fetch that address becomes both ShipAddress and DropShipAddress, edits
			/// are unlocked, the header is saved and pricing is flagged as possibly changed. Logos
			/// are reloaded whether or not the fetch succeeded.
			/// </summary>
			private async Task SetShipToAccountAsync(ShipTo? ShipAccount)
			{
				if(ShipAccount == null || string.IsNullOrEmpty(ShipAccount.ShipToNumber) || _currentShipTo?.ShipToNumber == ShipAccount.ShipToNumber) return;
				_currentShipTo = ShipAccount;
				_appState.CartState.CartHeader.ShipTo = ShipAccount.ShipToNumber;
				// Shipping chosen for the previous ship-to is cleared before the new address is
				// saved.
				await _appState.CartState.RemoveShipping();
				var shipAddressResult = await _httpClient.GetFromJsonAsync<ApiResponseResult<Address>>("/api/SAPAddress/"+ShipAccount.ShipToNumber);
				if (shipAddressResult != null && shipAddressResult.Success && shipAddressResult.Result != null)
				{
					ShipAddress = shipAddressResult.Result;
					// isPRAddressAllowed becomes true exactly when the ship-to country is "PR".
					_appState.CartState.isPRAddressAllowed = ShipAddress.Country == "PR";

					ShipAddress.IsDrop = false;
					ShipAddress.IsShareShip = false;
					lockAddressEdit = false;

					// DropShipAddress now refers to the same instance as ShipAddress, so the
					// IsSAPAddress flag set next can be seen through both fields.
					DropShipAddress = ShipAddress;
					DropShipAddress.IsSAPAddress = true;

					await UpdateCartAddress();
					_appState.CartState.NotifyPricingMayHaveChanged();
				}
				await _appState.LoadAccountLogos();
				StateHasChanged();
			}

			/// <summary>
			/// Opens the shared address book when share ship is possible and the account book was
			/// not requested, otherwise the account book, then waits for the dialog. A confirmed
			/// shared-book pick may turn on share ship through the freight component and lock
			/// edits. Any returned address is marked as not a drop ship and aligned into
			/// DropShipAddress and the cart.
			/// </summary>
			private async void OpenAccountAddressBook()
			{
				var options = new ModalOptions()
				{
					Size = ModalSize.Custom,
					SizeCustomClass = "modal-fifty-five",
					HideHeader = true,
					HideCloseButton = true
				};
				IModalReference modalRef;
				if(canShareShip && !useAccountAddress)
				{
					modalRef = Modal.Show<SharedAddressBookComponent>("Address Book", options);
				}
				else
				{
					modalRef = Modal.Show<AddressBookComponent>("Address Book", options);
				}
				var modalResult = await modalRef.Result;
				if (!modalResult.Cancelled)
				{
					var editedAddress = modalResult.Data as Address ?? null;
					if(canShareShip && !useAccountAddress)
					{
						// With the VG ship-via the freight component is not asked, and
						// canShareShip keeps its current value.
						if(_appState.CartState.CartHeader.ShipViaCode != "VG")
						{
							canShareShip = await freightComp.SetShareShip();
						}
						if(canShareShip) 
						{
							lockAddressEdit = true;
						}
					}
					if(editedAddress != null)
					{
						editedAddress.IsDrop = false;
						await AlignAddresses(editedAddress);
					}
				}
				StateHasChanged();
			}
			/// <summary>
			/// Acts only once step 2 has passed. An address without an IsDrop value is classed by
			/// its text: identical to the ship-to address by ToString means not a drop ship, and
			/// any other text means a drop ship. After aligning, Continue to Payment stays disabled
			/// until the address is verified.
			/// </summary>
			private async void AddressEditCompleteHandler(Address address)
			{
				if(step2Validated)
				{
					if(!address.IsDrop.HasValue && address.ToString() == ShipAddress.ToString())
					{
						address.IsDrop = false;
					}
					else if(!address.IsDrop.HasValue) 
					{
						address.IsDrop = true;
					}
					await AlignAddresses(address);
					addressEditing = !address.Verified;
					StateHasChanged();
				}
			}

			/// <summary>
			/// Copies DropShipAddress into the header's ship fields, using empty strings for a null
			/// address or null fields. RewardsID is set to 0 when unset, the header is saved, and
			/// the freight component refreshes. freightComp must already be captured, so this
			/// relies on the shipping panel having rendered.
			/// </summary>
			private async Task UpdateCartAddress()
			{
				_appState.CartState.CartHeader.ShipName = DropShipAddress?.NameOne ?? string.Empty;
				_appState.CartState.CartHeader.ShipName2 = DropShipAddress?.NameTwo ?? string.Empty;
				_appState.CartState.CartHeader.ShipAddress1 = DropShipAddress?.AddressOne ?? string.Empty;
				_appState.CartState.CartHeader.ShipAddress2 = DropShipAddress?.AddressTwo ?? string.Empty;
				_appState.CartState.CartHeader.ShipCity = DropShipAddress?.City ?? string.Empty;
				_appState.CartState.CartHeader.ShipStateRegion = DropShipAddress?.State ?? string.Empty;
				_appState.CartState.CartHeader.ShipCountry = DropShipAddress?.Country ?? string.Empty;
				_appState.CartState.CartHeader.ShipPostalCode = DropShipAddress?.Zip ?? string.Empty;
				if(!_appState.CartState.CartHeader.RewardsID.HasValue)
				{
					_appState.CartState.CartHeader.RewardsID = 0;
				}
				_appState.CartState.CartHeader.DropShip = DropShipAddress?.IsDrop;
				await _appState.CartState.UpdateCartHeader();
				cartHeader = _appState.CartState.CartHeader;
				await freightComp.CartChangeHandler();
			}

			/// <summary>
			/// Records a freight choice on the header. THIRDPARTY options store the carrier account
			/// as Shipper#AccountNumber&amp;Zip, with FEDEX shortened to FDX and the zip kept only
			/// for UPS or PUR. Example: UPS, account 123, zip 30301 gives "UPS#123&amp;30301";
			/// FEDEX, account 456 gives "FDX#456&amp;". Other options clear the account and billing
			/// country.
			/// </summary>
			private async void FreightChangeHandler(FreightOptionRecord freightOption, ShipAcct? shipAcct)
			{
				if (freightOption.OptionType == "THIRDPARTY")
				{
					shipAcct.Shipper = shipAcct.Shipper == "FEDEX" ? "FDX" : shipAcct.Shipper;
					var Zip = shipAcct.Shipper == "UPS" || shipAcct.Shipper == "PUR" ? shipAcct.Zip : "";
					_appState.CartState.CartHeader.ThirdPartyAccountNumber = $"{shipAcct.Shipper}#{shipAcct.AccountNumber}&{Zip}";
					_appState.CartState.CartHeader.BillingCountry = shipAcct.Country;
				}
				else
				{
					_appState.CartState.CartHeader.ThirdPartyAccountNumber = string.Empty;
					_appState.CartState.CartHeader.BillingCountry = string.Empty;
				}
				_appState.CartState.CartHeader.FreightOptionKey = freightOption.FreightOptionKey;
				_appState.CartState.CartHeader.ShipViaCode = freightOption.SAPShipVia ?? string.Empty;
				// The VG ship-via locks address edits and drops any address that is not share
				// ship. Other options refill an empty address from the ship-to address. The header
				// is saved at the end in every case.
				lockAddressEdit = freightOption.SAPShipVia == "VG";
				if(lockAddressEdit)
				{
					useAccountAddress = false;
					if (!DropShipAddress.IsShareShip.GetValueOrDefault())
					{
						DropShipAddress = new();
						await UpdateCartAddress();
					}
					if(freightDesc != freightOption.Description)
					{
						freightDesc = freightOption.Description;
					}
				}
				else if (DropShipAddress.IsNullOrEmpty()) 
				{
					DropShipAddress = ShipAddress;
					await UpdateCartAddress();
				}
				await _appState.CartState.UpdateCartHeader();
				cartHeader = _appState.CartState.CartHeader;
			}

			/// <summary>
			/// Returns whether ValidateStep2 can skip falling back to the ship-to address. With no
			/// share-ship default it returns true. With a default, it asks the freight component to
			/// enable share ship; if allowed, it locks edits, aligns the default in as a
			/// share-ship, non-drop address and returns true, and if refused it returns false.
			/// </summary>
			private async Task<bool> GetShareShipDefault()
			{
				var ssDefault = await _appState.CartState.GetShareShipDefault();
				if(ssDefault != null)
				{
					canShareShip = await freightComp.SetShareShip();
					if(canShareShip) 
					{
						lockAddressEdit = true;
						ssDefault.IsDrop = false;
						ssDefault.IsShareShip = true;
						await AlignAddresses(ssDefault);
						return true;
					}
					return false;
				}
				return true;
			}
			/// <summary>
			/// Saves the PO number from the input's change event; a null value does nothing.
			/// Example: a 21-character entry is refused with a toast and not saved, matching the
			/// input's maxlength of 20.
			/// </summary>
			private async Task UpdatePurchaseOrder(ChangeEventArgs e)
			{
				if(e.Value != null)
				{
					var poNumber = (string)e.Value;
					if (poNumber.Length > 20) 
					{
						toastService.ShowError("Purchase order number can not be greater than 20 characters. Not saved.");
						return;
					}
					await _appState.CartState.SetPONumber(poNumber);
				}
			}
			
			/// <summary>
			/// For a non-null value, it updates the summary selection (empty when the number is not
			/// listed), removes any promo code and saves the new reason. In all cases it then
			/// refreshes freight, rechecks share ship and reloads the summary.
			/// </summary>
			private async Task UpdateOrderReason(ChangeEventArgs e)
			{
				if(e.Value != null)
				{
					selectedOrderReason = orderReasons.Where(x => x.OrderReasonNumber == e.Value?.ToString()).FirstOrDefault() ?? new();
					await _appState.CartState.RemovePromoCode();
					await _appState.CartState.SetOrderReason((string)e.Value);
				}
				await freightComp.CartChangeHandler();
				canShareShip = await _appState.CartState.CanShareShip();
				await LoadCartSummary();
			}

		

			#region 
				/// <summary>
				/// Reconciles DropShipAddress, the address stored on the cart, and updateAddress,
				/// comparing their ToString text. If updateAddress differs from DropShipAddress, a
				/// copy of it replaces DropShipAddress and the cart is saved. If it matches
				/// DropShipAddress but the cart differs, the cart is saved from DropShipAddress. A
				/// null updateAddress changes nothing. Example: drop X, cart Y, update X saves X to
				/// the cart.
				/// </summary>
				private async Task AlignAddresses(Address? updateAddress)
				{
					var cartAddress = _appState.CartState.GetCartAddress();
					var isDropEQCart = DropShipAddress.ToString() == cartAddress?.ToString();
					var isDropEQUpdate = DropShipAddress.ToString() == updateAddress?.ToString();
					var updateDropFromCart = false; 
					var updateCartFromDrop = false;
					if (isDropEQUpdate && isDropEQCart) 
					{
						return;
					}
					if (updateAddress != null)
					{
						if (!isDropEQUpdate)
						{
							updateDropFromCart = true;
						}
						if (!updateDropFromCart && !isDropEQCart) 
						{
							updateCartFromDrop = true;
						}
					}
					if (updateDropFromCart)
					{
						// A new instance is built so that later edits to updateAddress do not
						// reach DropShipAddress. Only the listed fields are carried over. Any
						// other Address member, such as IsSAPAddress, takes its default on the
						// new instance.
						DropShipAddress = new()
						{

							NameOne = updateAddress?.NameOne,
							NameTwo = updateAddress?.NameTwo,
							AddressOne = updateAddress?.AddressOne,
							AddressTwo = updateAddress?.AddressTwo,
							City = updateAddress?.City,
							State = updateAddress?.State,
							Country = updateAddress?.Country,
							Zip = updateAddress?.Zip,
							IsDrop = updateAddress?.IsDrop,
							IsShareShip = updateAddress?.IsShareShip,
							Verified = updateAddress?.Verified ?? false,
							Classification = updateAddress?.Classification
						};
						updateCartFromDrop = true;
					}
					if (updateCartFromDrop)
					{
						await UpdateCartAddress();
					}
				}
			#endregion
		#endregion

		#region Step Handlers
			/// <summary>
			/// Reopening a step clears its flags and, through the chained calls, those of every
			/// later step; step 1 resets all three, step 3 only itself.
			/// </summary>
			private void EditStep1()
			{
				step1Validated = false;
				step1SummaryShow = false;
				EditStep2();
			}
			private void EditStep2()
			{
				step2Validated = false;
				step2SummaryShow = false;
				EditStep3();
			}
			private void EditStep3()
			{
				step3Validated = false;
				step3SummaryShow = false;
			}

			/// <summary>
			/// Asks CartState to check step 1. Any messages are shown as toasts and steps 1 to 3
			/// are reset. On success, account logos are reloaded before the step is marked passed,
			/// which opens the item panel.
			/// </summary>
			private async Task ValidateStep1()
			{
				var messages = await _appState.CartState.VerifyCartCanSubmit(1);
				if (messages.Count > 0)
				{
					StateHasChanged();
					messages.ForEach(em => toastService.ShowError(em));
					step1Validated = false;
					EditStep1();
				} 
				else
				{
					await _appState.LoadAccountLogos();
					step1Validated = true;
					step1SummaryShow = true;
				}
			}

			/// <summary>
			/// On success it marks the step, makes sure the header has an order reason from the
			/// current list, refreshes freight and share ship, and settles the shipping address:
			/// the share-ship default when it applies, otherwise the ship-to address.
			/// </summary>
			private async Task ValidateStep2()
			{
				var messages = await _appState.CartState.VerifyCartCanSubmit(2);
				if (messages.Count > 0)
				{
					StateHasChanged();
					messages.ForEach(em => toastService.ShowError(em));
					step2Validated = false;
					EditStep2();
				}
				else
				{
					step2Validated = true;
					step2SummaryShow = true;
					if (orderReasons != null && orderReasons.Count > 0)
					{
						// Example: with reasons A and B listed and a header reason of C or none, A
						// is saved.
						if (_appState.CartState.CartHeader.OrderReason == null || !orderReasons.Any(x => x.OrderReasonNumber == _appState.CartState.CartHeader.OrderReason))
						{
							await _appState.CartState.SetOrderReason(orderReasons.First().OrderReasonNumber);
						}
						selectedOrderReason = orderReasons.Where(x => x.OrderReasonNumber == _appState.CartState.CartHeader.OrderReason).FirstOrDefault() ?? new();
					}
					await freightComp.CartChangeHandler();
					canShareShip = await _appState.CartState.CanShareShip();
					var isShareShipSet = false;
					if(canShareShip && !useAccountAddress)
					{
						isShareShipSet = await GetShareShipDefault();
					}
					if (!isShareShipSet)
					{
						// Aligning with ShipAddress replaces a DropShipAddress whose text differs
						// from it, including an earlier hand edit.
						await AlignAddresses(ShipAddress);
					}
					analytics.TrackBeginCheckoutEvent(cartSummaryData.ProductSubTotal.GetValueOrDefault());
				}
			}

			/// <summary>
			/// Pushes unverified edits out of the address editor, gathers step 3 messages and adds
			/// one when there is no shipping address. The step fails while messages exist or
			/// CartState reports freight still being edited. Start and cancel dates are refreshed
			/// and the summary reloaded whether it passes or fails.
			/// </summary>
			private async Task ValidateStep3()
			{
				if (!DropShipAddress.Verified)
				{
					// The editor is rendered while steps 1 and 2 have passed and step 3 has not,
					// which is the state in which this button is shown.
					await AddressEditComponent.SubmitChanges();
				}
				var messages = await _appState.CartState.VerifyCartCanSubmit(3);
				if (DropShipAddress.IsNullOrEmpty())
				{
					messages.Add("Please enter or select a shipping address.");
				}
				if (messages.Count > 0 || _appState.CartState.isFreightEditing)
				{
					StateHasChanged();
					messages.ForEach(em => toastService.ShowError(em));
					if(_appState.CartState.isFreightEditing)
					{
						toastService.ShowError("Please complete selecting freight options.");
					}
					step3Validated = false;
					EditStep3();
				}
				else
				{
					step3Validated = true;
					step3SummaryShow = true;
					analytics.TrackAddShippingInfoEvent(cartSummaryData.ProductSubTotal.GetValueOrDefault(), freightDesc);
				}
				await _appState.CartState.UpdateStartCancelDate();
				await LoadCartSummary();
			}
		#endregion

		#region Layout
			/// <summary>
			/// Builds the page by hand. Each call carries a fixed sequence number (0 to 3 here,
			/// then one hundred-range per step) so Blazor's diff can match elements between
			/// renders; the numbers must stay constant per source position.
			/// </summary>
			protected override void BuildRenderTree(RenderTreeBuilder builder)
			{
				if (!string.IsNullOrEmpty(Action))
				{
					if (Action == "VerifyPayment")
					{
						// A spinner shows until CartState reports the payment verified.
						if (_appState.CartState.PaymentVerified)
						{
							builder.AddMarkupContent(0, "<div class=\"d-flex justify-content-center p-5\">Payment Verified... Submitting Order...</div>");
						}
						else
						{
							builder.AddMarkupContent(1, "<div class=\"d-flex justify-content-center p-5\"><div class=\"spinner-border\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></div>");
						}
					}
					else if (Action == "OnAccount")
					{
						builder.AddMarkupContent(2, "<div class=\"d-flex justify-content-center p-5\">Processing on account...</div>");
					}
					return;
				}

				builder.AddMarkupContent(3, "<h3>Cart</h3>");
				builder.OpenElement(4, "div");
				builder.AddAttribute(5, "class", "accordion");
				builder.AddAttribute(6, "id", "accordionCart");
				RenderAccountStep(builder);
				RenderItemStep(builder);
				RenderShippingStep(builder);
				RenderCheckoutStep(builder);
				builder.CloseElement();
			}

			/// <summary>
			/// Spinner with a caption. The text is added as markup rather than escaped text, and
			/// every caller here passes a fixed string.
			/// </summary>
			private static string LoadingMarkup(string text)
			{
				return "<div class=\"w-100 h-100 d-flex flex-column align-items-center justify-content-center\"><div class=\"spinner-border\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div><p>" + text + "</p></div>";
			}

			/// <summary>
			/// Turns a yyyyMMdd string into the current culture's short date, or an empty string
			/// for null or empty input. ParseExact throws FormatException for any other shape.
			/// </summary>
			private static string FormatStartDate(string? startDate)
			{
				return string.IsNullOrEmpty(startDate) ? "" : DateTime.ParseExact(startDate, "yyyyMMdd", CultureInfo.InvariantCulture).Date.ToShortDateString();
			}

			/// <summary>
			/// Step 1 has a header button that summarizes the account, ship-to, start date and PO
			/// once the step passes. Its panel is open while the step has not passed and holds the
			/// rep, sold-to and ship-to dropdowns with their addresses, the PO input, order status
			/// email, start date picker and Continue.
			/// </summary>
			private void RenderAccountStep(RenderTreeBuilder builder)
			{
				builder.OpenElement(100, "div");
				builder.AddAttribute(101, "class", "accordion-item");

				builder.OpenElement(102, "h2");
				builder.AddAttribute(103, "class", "accordion-header");
				builder.AddAttribute(104, "id", "headingStep1");
				builder.OpenElement(105, "button");
				// The summary button is only visually hidden until the step passes. Clicking it
				// runs EditStep1, which reopens the step and resets the later ones.
				builder.AddAttribute(106, "class", "accordion-button " + (step1SummaryShow ? "" : "visually-hidden"));
				builder.AddAttribute(107, "type", "button");
				builder.AddAttribute(108, "data-bs-toggle", "collapse");
				builder.AddAttribute(109, "data-bs-target", ".collapseStep1");
				builder.AddAttribute(110, "aria-expanded", "true");
				builder.AddAttribute(111, "aria-controls", "collapseStep1");
				builder.AddAttribute(112, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EditStep1));
				builder.OpenElement(113, "div");
				builder.AddAttribute(114, "class", "container ps-0");
				builder.AddMarkupContent(115, "<div class=\"row\"><div class=\"col-12\"><h2>Account Information</h2></div></div>");
				builder.OpenElement(116, "div");
				builder.AddAttribute(117, "class", "row cta ps-4");

				builder.OpenElement(118, "div");
				builder.AddAttribute(119, "class", "col-auto");
				builder.AddMarkupContent(120, "<div class=\"fw-bold pe-1\">Main Account: </div>");
				builder.OpenElement(121, "div");
				builder.AddContent(122, CurrentSAPAccount?.AccountName);
				builder.AddContent(123, " (");
				builder.AddContent(124, CurrentSAPAccount?.SAPNumber);
				builder.AddContent(125, ")");
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(126, "div");
				builder.AddAttribute(127, "class", "col-auto");
				builder.AddMarkupContent(128, "<div class=\"fw-bold pe-1\">Local Account: </div>");
				builder.OpenElement(129, "div");
				builder.AddAttribute(130, "class", "col");
				builder.AddContent(131, CurrentShipTo?.CustomerName1);
				builder.AddContent(132, " (");
				builder.AddContent(133, CurrentShipTo?.ShipToNumber);
				builder.AddContent(134, ")");
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(135, "div");
				builder.AddAttribute(136, "class", "col-auto");
				builder.AddMarkupContent(137, "<div class=\"fw-bold pe-1\">Start Date: </div>");
				builder.OpenElement(138, "div");
				builder.AddAttribute(139, "class", "col");
				builder.AddContent(140, FormatStartDate(cartHeader?.CustomerStartDate));
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(141, "div");
				builder.AddAttribute(142, "class", "col-auto");
				builder.AddMarkupContent(143, "<div class=\"fw-bold pe-1\">PO #: </div>");
				builder.OpenElement(144, "div");
				builder.AddAttribute(145, "class", "col");
				builder.AddContent(146, cartHeader?.PurchaseOrderNumber);
				builder.CloseElement();
				builder.CloseElement();

				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(147, "div");
				builder.AddAttribute(148, "id", "collapseStep1");
				// Shown whenever step 1 has not passed.
				builder.AddAttribute(149, "class", "collapseStep1 accordion-collapse collapse " + (!step1Validated ? "show d-grid" : ""));
				builder.AddAttribute(150, "aria-labelledby", "headingStep1");
				builder.AddAttribute(151, "data-bs-parent", "#accordionCart");
				builder.OpenElement(152, "div");
				builder.AddAttribute(153, "class", "accordion-body");
				builder.OpenElement(154, "div");
				builder.AddAttribute(155, "class", "row cta");

				builder.OpenElement(156, "div");
				builder.AddAttribute(157, "class", "d-flex flex-column col-12 col-sm-6");
				builder.OpenComponent<AuthorizeView>(158);
				builder.AddAttribute(159, "Policy", "AtLeastSalesRepresentative");
				// Rep selection is rendered only for users meeting AtLeastSalesRepresentative.
				builder.AddAttribute(160, "ChildContent", (RenderFragment<AuthenticationState>)(context => repBuilder =>
				{
					if (RepAccountIsLoading)
					{
						repBuilder.AddMarkupContent(161, LoadingMarkup("Loading Representative Accounts..."));
					}
					else if (RepAccounts != null && RepAccounts.Count > 0)
					{
						repBuilder.OpenElement(162, "div");
						repBuilder.AddAttribute(163, "class", "form-group");
						repBuilder.AddMarkupContent(164, "<label>Sales Representative</label>");
						repBuilder.OpenComponent<SelectSearch<RepAccount>>(165);
						repBuilder.AddAttribute(166, "Title", "Select Rep");
						repBuilder.AddAttribute(167, "Options", RepAccounts);
						repBuilder.AddAttribute(168, "GetDisplayAttribute", (Func<RepAccount, string>)(repAccount => repAccount?.RepName));
						repBuilder.AddAttribute(169, "GetIdAttribute", (Func<RepAccount, string>)(repAccount => repAccount?.SAPAccountNumber));
						repBuilder.AddAttribute(170, "SelectedOption", CurrentRepAccount);
						// Assigning through the property setter reloads the sold-to list for the
						// chosen rep.
						repBuilder.AddAttribute(171, "SelectedOptionChanged", EventCallback.Factory.Create<RepAccount>(this, value => CurrentRepAccount = value));
						repBuilder.CloseComponent();
						repBuilder.CloseElement();
					}
				}));
				builder.CloseComponent();

				builder.OpenElement(172, "div");
				builder.AddAttribute(173, "class", "form-group");
				if (SAPAccountIsLoading)
				{
					builder.AddMarkupContent(174, LoadingMarkup("Loading Accounts..."));
				}
				else if (SAPAccounts != null && SAPAccounts.Count > 0)
				{
					builder.OpenElement(175, "div");
					builder.AddAttribute(176, "class", "form-group");
					builder.AddMarkupContent(177, "<label>Main Account</label>");
					builder.OpenComponent<SelectSearch<SAPAccount>>(178);
					builder.AddAttribute(179, "Title", "Select Account");
					builder.AddAttribute(180, "Options", SAPAccounts);
					// Entries without an SAPNumber, such as the blank choice, show an empty label.
					builder.AddAttribute(181, "GetDisplayAttribute", (Func<SAPAccount, string>)(sapAccount => !string.IsNullOrEmpty(sapAccount?.SAPNumber) ? $"{sapAccount?.AccountName} ({sapAccount?.SAPNumber})" : ""));
					builder.AddAttribute(182, "GetIdAttribute", (Func<SAPAccount, string>)(sapAccount => sapAccount?.SAPNumber));
					builder.AddAttribute(183, "SelectedOption", CurrentSAPAccount);
					builder.AddAttribute(184, "SelectedOptionChanged", EventCallback.Factory.Create<SAPAccount>(this, value => CurrentSAPAccount = value));
					builder.CloseComponent();
					builder.CloseElement();
				}
				builder.OpenComponent<AddressDisplayComponent>(185);
				builder.AddAttribute(186, "Addy", SAPAddress);
				builder.CloseComponent();
				builder.CloseElement();

				builder.OpenElement(187, "div");
				builder.AddAttribute(188, "class", "form-group");
				if (ShipToIsLoading)
				{
					builder.AddMarkupContent(189, LoadingMarkup("Loading Accounts..."));
				}
				else if (ShipTos != null && ShipTos.Count > 0)
				{
					builder.OpenElement(190, "div");
					builder.AddAttribute(191, "class", "form-group");
					builder.AddMarkupContent(192, "<label>Local Account <span class=\"details\">(branch, department, location)</span></label>");
					builder.OpenComponent<SelectSearch<ShipTo>>(193);
					builder.AddAttribute(194, "Title", "Choose Local Account");
					builder.AddAttribute(195, "Options", ShipTos);
					builder.AddAttribute(196, "GetDisplayAttribute", (Func<ShipTo, string>)(shipAccount => shipAccount?.CustomerName1 + " (" + shipAccount?.ShipToNumber + ")"));
					builder.AddAttribute(197, "GetIdAttribute", (Func<ShipTo, string>)(shipAccount => shipAccount?.ShipToNumber));
					builder.AddAttribute(198, "SelectedOption", CurrentShipTo);
					// Picks go through SetShipToAccountAsync so the address and cart header follow
					// the selection.
					builder.AddAttribute(199, "SelectedOptionChanged", EventCallback.Factory.Create<ShipTo>(this, SetShipToAccountAsync));
					builder.CloseComponent();
					builder.CloseElement();
				}
				builder.OpenComponent<AddressDisplayComponent>(200);
				builder.AddAttribute(201, "Addy", ShipAddress);
				builder.CloseComponent();
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(202, "div");
				builder.AddAttribute(203, "class", "d-flex flex-column col-12 col-sm-6");
				builder.OpenElement(204, "div");
				builder.AddAttribute(205, "class", "form-group");
				builder.AddMarkupContent(206, "<label>PO Number</label>");
				builder.OpenElement(207, "input");
				builder.AddAttribute(208, "class", "form-control");
				builder.AddAttribute(209, "type", "text");
				builder.AddAttribute(210, "value", cartHeader.PurchaseOrderNumber);
				builder.AddAttribute(211, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, UpdatePurchaseOrder));
				builder.AddAttribute(212, "maxlength", "20");
				builder.CloseElement();
				builder.CloseElement();
				builder.OpenComponent<OrderStatusEmailComponent>(213);
				builder.CloseComponent();
				builder.OpenElement(214, "div");
				builder.OpenComponent<StartDatePickerComponent>(215);
				builder.AddAttribute(216, "OnStartDateChange", EventCallback.Factory.Create(this, StartDateChangedHandler));
				builder.CloseComponent();
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(217, "div");
				builder.AddAttribute(218, "class", "col p-2");
				builder.OpenElement(219, "button");
				builder.AddAttribute(220, "class", "btn-cb-primary float-end");
				// Continue stays disabled until a sold-to and a ship-to are chosen and the
				// header's ShipTo equals the chosen ship-to number.
				builder.AddAttribute(221, "disabled", string.IsNullOrEmpty(CurrentSAPAccount?.SAPNumber) || string.IsNullOrEmpty(CurrentShipTo?.ShipToNumber) || CurrentShipTo?.ShipToNumber != cartHeader.ShipTo);
				builder.AddAttribute(222, "type", "button");
				builder.AddAttribute(223, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ValidateStep1));
				builder.AddContent(224, "Continue");
				builder.CloseElement();
				builder.CloseElement();

				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
			}

			/// <summary>
			/// Step 2 has a summary header with item, unit and total figures from cartSummaryData.
			/// Its panel is open when step 1 has passed and step 2 has not, and it lists the cart
			/// displays, fast entry, Empty Cart, Continue Shopping and Continue to Shipping.
			/// </summary>
			private void RenderItemStep(RenderTreeBuilder builder)
			{
				builder.OpenElement(300, "div");
				builder.AddAttribute(301, "class", "accordion-item");

				builder.OpenElement(302, "h2");
				builder.AddAttribute(303, "class", "accordion-header");
				builder.AddAttribute(304, "id", "headingStep2");
				builder.OpenElement(305, "button");
				builder.AddAttribute(306, "class", "accordion-button " + (step2SummaryShow ? "" : "visually-hidden"));
				builder.AddAttribute(307, "type", "button");
				builder.AddAttribute(308, "data-bs-toggle", "collapse");
				builder.AddAttribute(309, "data-bs-target", ".collapseStep2");
				builder.AddAttribute(310, "aria-expanded", "false");
				builder.AddAttribute(311, "aria-controls", "collapseStep2");
				builder.AddAttribute(312, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EditStep2));
				builder.OpenElement(313, "div");
				builder.AddAttribute(314, "class", "container ps-0");
				builder.AddMarkupContent(315, "<div class=\"row\"><div class=\"col-12\"><h2>Item Information</h2></div></div>");
				builder.OpenElement(316, "div");
				builder.AddAttribute(317, "class", "row cta ps-4");

				builder.OpenElement(318, "div");
				builder.AddAttribute(319, "class", "col-auto");
				builder.OpenElement(320, "div");
				builder.AddMarkupContent(321, "<span class=\"fw-bold\">Items in cart: </span>");
				builder.AddContent(322, (object?)cartSummaryData?.ItemCount);
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(323, "div");
				builder.AddAttribute(324, "class", "col-auto");
				builder.OpenElement(325, "div");
				builder.AddMarkupContent(326, "<span class=\"fw-bold\">Units in cart: </span>");
				builder.AddContent(327, (object?)cartSummaryData?.UnitCount);
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(328, "div");
				builder.AddAttribute(329, "class", "col-auto");
				builder.OpenElement(330, "div");
				builder.AddMarkupContent(331, "<span class=\"fw-bold\">Total: </span>");
				builder.AddContent(332, (object?)cartSummaryData?.ProductSubTotal);
				builder.CloseElement();
				builder.CloseElement();

				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(333, "div");
				builder.AddAttribute(334, "id", "collapseStep2");
				builder.AddAttribute(335, "class", "collapseStep2 accordion-collapse collapse " + (step1Validated && !step2Validated ? "show d-grid" : ""));
				builder.AddAttribute(336, "aria-labelledby", "headingStep2");
				builder.AddAttribute(337, "data-bs-parent", "#accordionCart");
				builder.OpenElement(338, "div");
				builder.AddAttribute(339, "class", "accordion-body");
				builder.OpenComponent<CartLogosComponent>(340);
				builder.CloseComponent();
				if (_appState.CartState.CartDisplays.Count == 0)
				{
					builder.AddMarkupContent(341, "<h4>There are no items in your cart</h4>");
				}
				if (_appState.CartState.CartDisplays.Count > 0)
				{
					builder.OpenElement(342, "div");
					builder.AddAttribute(343, "class", "mb-4");
					builder.AddMarkupContent(344, "<div class=\"sticky-top-checkout d-flex justify-content-between mb-2 p-2 \"><span class=\"fw-bolder d-flex align-items-center justify-content-center\">Items in your cart</span></div>");
					foreach (var display in _appState.CartState.CartDisplays)
					{
						// The key joins the display id with the serialized quantities and logos. A
						// change to either makes Blazor build a fresh CartDisplayComponent instead
						// of reusing the old one.
						var displayKey = $"{display.CartDisplayID}{JsonSerializer.Serialize(display.NewQtyTable)}{JsonSerializer.Serialize(display.Logos)}";
						builder.OpenComponent<CartDisplayComponent>(345);
						builder.AddAttribute(346, "cartDisplay", display);
						builder.SetKey(displayKey);
						builder.CloseComponent();
					}
					builder.CloseElement();
				}

				builder.OpenElement(347, "div");
				builder.AddAttribute(348, "class", "d-none d-lg-flex flex-row justify-content-between");
				builder.OpenElement(349, "div");
				builder.OpenElement(350, "button");
				builder.AddAttribute(351, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showQuickAdd = !showQuickAdd));
				builder.AddAttribute(352, "class", "btn-cb-secondary");
				builder.AddAttribute(353, "href", "");
				builder.AddContent(354, showQuickAdd ? "Close Fast Entry" : "Add Item Via Fast Entry");
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(355, "div");
				builder.AddAttribute(356, "class", "d-flex flex-row");
				// Empty Cart appears only when the snapshot taken in CartChangeHandler has lines.
				if ((cartDisplays?.Count ?? 0) > 0)
				{
					builder.OpenElement(357, "div");
					builder.OpenElement(358, "button");
					builder.AddAttribute(359, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _appState.CartState.EmptyCart()));
					builder.AddAttribute(360, "class", "btn-cb-primary");
					builder.AddMarkupContent(361, "<span class=\"oi oi-trash\" aria-hidden=\"true\"></span> Empty Cart");
					builder.CloseElement();
					builder.CloseElement();
				}
				builder.OpenElement(362, "div");
				builder.OpenElement(363, "button");
				builder.AddAttribute(364, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigator.NavigateTo("/")));
				builder.AddAttribute(365, "class", "btn-cb-secondary");
				builder.AddContent(366, "Continue Shopping");
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(367, "div");
				builder.AddAttribute(368, "class", "d-none d-lg-block");
				if (showQuickAdd)
				{
					builder.OpenComponent<QuickAddComponent>(369);
					builder.CloseComponent();
				}
				builder.CloseElement();

				builder.OpenElement(370, "div");
				builder.AddAttribute(371, "class", "col p-2");
				builder.OpenElement(372, "button");
				builder.AddAttribute(373, "class", "btn-cb-primary float-end");
				builder.AddAttribute(374, "type", "button");
				builder.AddAttribute(375, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ValidateStep2));
				builder.AddContent(376, "Continue to Shipping");
				builder.CloseElement();
				builder.CloseElement();

				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
			}

			/// <summary>
			/// Step 3 has a summary header showing the shipping address, freight description, order
			/// type and promo code. Its panel is open when steps 1 and 2 have passed and step 3 has
			/// not, and it holds the address book controls, address editor, freight options, order
			/// type select and promo code entry.
			/// </summary>
			private void RenderShippingStep(RenderTreeBuilder builder)
			{
				builder.OpenElement(400, "div");
				builder.AddAttribute(401, "class", "accordion-item");

				builder.OpenElement(402, "h2");
				builder.AddAttribute(403, "class", "accordion-header");
				builder.AddAttribute(404, "id", "headingStep3");
				builder.OpenElement(405, "button");
				builder.AddAttribute(406, "class", "accordion-button " + (step3SummaryShow ? "" : "visually-hidden"));
				builder.AddAttribute(407, "type", "button");
				builder.AddAttribute(408, "data-bs-toggle", "collapse");
				builder.AddAttribute(409, "data-bs-target", ".collapseStep3");
				builder.AddAttribute(410, "aria-expanded", "false");
				builder.AddAttribute(411, "aria-controls", "collapseStep3");
				builder.AddAttribute(412, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EditStep3));
				builder.OpenElement(413, "div");
				builder.AddAttribute(414, "class", "container ps-0");
				builder.AddMarkupContent(415, "<div class=\"row\"><div class=\"col-6 col-xs-12\"><h2>Shipping Information</h2></div><div class=\"col-6 col-xs-12\"><h2>Order Type and Summary</h2></div></div>");
				builder.OpenElement(416, "div");
				builder.AddAttribute(417, "class", "row cta ps-4");

				builder.OpenElement(418, "div");
				builder.AddAttribute(419, "class", "col");
				builder.OpenElement(420, "div");
				builder.AddAttribute(421, "class", "col-auto");
				builder.AddMarkupContent(422, "<div class=\"fw-bold\">Shipping Address: </div>");
				builder.OpenElement(423, "div");
				builder.OpenComponent<AddressDisplayComponent>(424);
				builder.AddAttribute(425, "Addy", DropShipAddress);
				builder.CloseComponent();
				builder.CloseElement();
				builder.CloseElement();
				builder.OpenElement(426, "div");
				builder.AddAttribute(427, "class", "col-auto");
				builder.AddMarkupContent(428, "<div class=\"fw-bold\">Selected Freight Option: </div>");
				builder.OpenElement(429, "div");
				builder.AddContent(430, freightDesc);
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(431, "div");
				builder.AddAttribute(432, "class", "col");
				builder.OpenElement(433, "div");
				builder.AddAttribute(434, "class", "col-auto");
				builder.AddMarkupContent(435, "<div class=\"fw-bold\">Order Type: </div>");
				builder.OpenElement(436, "div");
				builder.AddContent(437, selectedOrderReason.OrderReasonNumber);
				builder.AddContent(438, " - ");
				builder.AddContent(439, selectedOrderReason.Description);
				builder.CloseElement();
				builder.CloseElement();
				// PromoCodeComp is captured from this page's own render, so the promo line first
				// appears on a later render.
				if (PromoCodeComp != null)
				{
					builder.OpenElement(440, "div");
					builder.AddAttribute(441, "class", "col-auto");
					builder.AddMarkupContent(442, "<div class=\"fw-bold\">Promo Code: </div>");
					builder.OpenElement(443, "div");
					builder.AddContent(444, !string.IsNullOrEmpty(PromoCodeComp.promoCode.PromoCodeName) ? PromoCodeComp.promoCode.PromoCodeName : "None");
					builder.CloseElement();
					builder.CloseElement();
				}
				builder.CloseElement();

				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(445, "div");
				builder.AddAttribute(446, "id", "collapseStep3");
				builder.AddAttribute(447, "class", "collapseStep3 accordion-collapse collapse " + (step1Validated && step2Validated && !step3Validated ? "show d-grid" : ""));
				builder.AddAttribute(448, "aria-labelledby", "headingStep3");
				builder.AddAttribute(449, "data-bs-parent", "#accordionCart");
				builder.OpenElement(450, "div");
				builder.AddAttribute(451, "class", "accordion-body");
				builder.OpenComponent<CascadingValue<bool>>(452);
				builder.AddAttribute(453, "Value", isFreightEditing);
				builder.AddAttribute(454, "ChildContent", (RenderFragment)(shippingBuilder =>
				{
					shippingBuilder.OpenElement(455, "div");
					shippingBuilder.AddAttribute(456, "class", "row");

					shippingBuilder.OpenElement(457, "div");
					shippingBuilder.AddAttribute(458, "class", "d-flex flex-column col-12 col-sm-6");
					shippingBuilder.OpenElement(459, "div");
					shippingBuilder.AddAttribute(460, "class", "card mb-3");
					shippingBuilder.AddMarkupContent(461, "<div class=\"card-header\"><h4>Shipping</h4></div>");
					shippingBuilder.OpenElement(462, "div");
					shippingBuilder.AddAttribute(463, "class", "card-body");
					shippingBuilder.OpenElement(464, "div");
					// The account-book checkbox is offered only when share ship is possible and
					// edits are not locked.
					if (canShareShip && !lockAddressEdit)
					{
						shippingBuilder.OpenElement(465, "div");
						shippingBuilder.AddAttribute(466, "class", "checkbox mb-2 cta");
						shippingBuilder.OpenElement(467, "input");
						shippingBuilder.AddAttribute(468, "type", "checkbox");
						shippingBuilder.AddAttribute(469, "class", "form-check-input");
						shippingBuilder.AddAttribute(470, "checked", BindConverter.FormatValue(useAccountAddress));
						shippingBuilder.AddAttribute(471, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => useAccountAddress = value, useAccountAddress));
						shippingBuilder.SetUpdatesAttributeName("checked");
						shippingBuilder.CloseElement();
						shippingBuilder.AddMarkupContent(472, "<label class=\"form-check-label\">Use Account Address Book</label>");
						shippingBuilder.CloseElement();
					}
					shippingBuilder.OpenElement(473, "button");
					shippingBuilder.AddAttribute(474, "class", "btn-cb-secondary");
					shippingBuilder.AddAttribute(475, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenAccountAddressBook));
					shippingBuilder.AddMarkupContent(476, "<span class=\"bi bi-journal\"></span>");
					shippingBuilder.AddContent(477, !canShareShip || useAccountAddress ? "Select From Address Book" : "Select a share ship decorator");
					shippingBuilder.CloseElement();
					shippingBuilder.CloseElement();

					shippingBuilder.OpenElement(478, "div");
					// Focus inside the editor disables Continue to Payment. Leaving focus enables
					// it again unless the address is empty.
					shippingBuilder.AddAttribute(479, "onfocusin", EventCallback.Factory.Create<FocusEventArgs>(this, () => addressEditing = true));
					shippingBuilder.AddAttribute(480, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, () => addressEditing = DropShipAddress.IsNullOrEmpty()));
					if (step1Validated && step2Validated && !step3Validated)
					{
						shippingBuilder.OpenComponent<EditAddressComponent>(481);
						shippingBuilder.AddAttribute(482, "Addy", DropShipAddress);
						shippingBuilder.AddAttribute(483, "cssClass", "border border-0 start-n15");
						shippingBuilder.AddAttribute(484, "ShowSave", false);
						shippingBuilder.AddAttribute(485, "Lock", lockAddressEdit);
						shippingBuilder.AddAttribute(486, "OnEditCompleted", (Action<Address>)AddressEditCompleteHandler);
						shippingBuilder.AddComponentReferenceCapture(487, value => AddressEditComponent = (EditAddressComponent)value);
						shippingBuilder.CloseComponent();
					}
					shippingBuilder.CloseElement();
					shippingBuilder.CloseElement();
					shippingBuilder.CloseElement();
					shippingBuilder.CloseElement();

					shippingBuilder.OpenElement(488, "div");
					shippingBuilder.AddAttribute(489, "class", "d-flex flex-column col-12 col-sm-6");
					shippingBuilder.OpenElement(490, "div");
					shippingBuilder.OpenComponent<FreightOptionComponent>(491);
					// The freight component gets the address's own classification when it has one,
					// otherwise AddressClassification.
					shippingBuilder.AddAttribute(492, "AddressClassification", string.IsNullOrEmpty(DropShipAddress.Classification) ? AddressClassification : DropShipAddress.Classification);
					shippingBuilder.AddAttribute(493, "OnEditCompleted", (Action<FreightOptionRecord, ShipAcct>)FreightChangeHandler);
					shippingBuilder.AddAttribute(494, "FreightDesc", freightDesc);
					shippingBuilder.AddAttribute(495, "FreightDescChanged", EventCallback.Factory.Create<string>(this, value => freightDesc = value));
					shippingBuilder.AddComponentReferenceCapture(496, value => freightComp = (FreightOptionComponent)value);
					shippingBuilder.CloseComponent();
					shippingBuilder.CloseElement();

					shippingBuilder.OpenElement(497, "div");
					shippingBuilder.AddAttribute(498, "class", "card");
					shippingBuilder.AddMarkupContent(499, "<div class=\"card-header\"><h4>Order Type</h4></div>");
					shippingBuilder.OpenElement(500, "div");
					shippingBuilder.AddAttribute(501, "class", "card-body");
					shippingBuilder.OpenElement(502, "div");
					shippingBuilder.AddAttribute(503, "class", "form-group");
					shippingBuilder.AddMarkupContent(504, "<label>Order Type</label>");
					shippingBuilder.OpenElement(505, "select");
					shippingBuilder.AddAttribute(506, "class", "form-control");
					shippingBuilder.AddAttribute(507, "value", cartHeader.OrderReason);
					shippingBuilder.AddAttribute(508, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, UpdateOrderReason));
					foreach (var reason in orderReasons)
					{
						shippingBuilder.OpenElement(509, "option");
						shippingBuilder.AddAttribute(510, "value", reason.OrderReasonNumber);
						shippingBuilder.AddContent(511, reason.OrderReasonNumber);
						shippingBuilder.AddContent(512, " ");
						shippingBuilder.AddContent(513, reason.Description);
						shippingBuilder.CloseElement();
					}
					shippingBuilder.CloseElement();
					shippingBuilder.CloseElement();
					shippingBuilder.OpenElement(514, "div");
					shippingBuilder.AddAttribute(515, "class", "form-group");
					shippingBuilder.AddMarkupContent(516, "<label>Promo Code</label>");
					shippingBuilder.OpenComponent<PromoCodeCartComponent>(517);
					// The freight component refreshes when the promo component reports a freight
					// change; before freightComp is captured, nothing happens.
					shippingBuilder.AddAttribute(518, "OnFreightChanged", (Action)(() => freightComp?.CartChangeHandler()));
					shippingBuilder.AddComponentReferenceCapture(519, value => PromoCodeComp = (PromoCodeCartComponent)value);
					shippingBuilder.CloseComponent();
					shippingBuilder.CloseElement();
					shippingBuilder.CloseElement();
					shippingBuilder.CloseElement();
					shippingBuilder.CloseElement();

					shippingBuilder.AddMarkupContent(520, "<div class=\"d-flex flex-column col-12 col-sm-6\"><div></div></div>");
					shippingBuilder.CloseElement();
				}));
				builder.CloseComponent();

				builder.OpenElement(521, "div");
				builder.AddAttribute(522, "class", "col p-2");
				builder.OpenElement(523, "button");
				builder.AddAttribute(524, "class", "btn-cb-primary float-end");
				builder.AddAttribute(525, "type", "button");
				builder.AddAttribute(526, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ValidateStep3));
				builder.AddAttribute(527, "disabled", addressEditing);
				builder.AddContent(528, "Continue to Payment");
				builder.CloseElement();
				builder.CloseElement();

				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
			}

			/// <summary>
			/// Step 4 opens only when all three steps have passed. It shows the cart summary once
			/// loaded and, while the cart snapshot has lines, the payment component, whose payment
			/// terms changes are sent to analytics with the current subtotal.
			/// </summary>
			private void RenderCheckoutStep(RenderTreeBuilder builder)
			{
				builder.OpenElement(600, "div");
				builder.AddAttribute(601, "class", "accordion-item");
				builder.AddMarkupContent(602, "<h2 class=\"accordion-header\" id=\"headingStep4\"></h2>");
				builder.OpenElement(603, "div");
				builder.AddAttribute(604, "id", "collapseStep4");
				builder.AddAttribute(605, "class", "collapseStep4 accordion-collapse collapse " + (step1Validated && step2Validated && step3Validated ? "show" : ""));
				builder.AddAttribute(606, "aria-labelledby", "headingStep4");
				builder.AddAttribute(607, "data-bs-parent", "#accordionCart");
				builder.OpenElement(608, "div");
				builder.AddAttribute(609, "class", "accordion-body");
				builder.OpenElement(610, "div");
				builder.AddAttribute(611, "class", "row h-100");
				builder.AddMarkupContent(612, "<h2>Checkout</h2>");

				builder.OpenElement(613, "div");
				builder.AddAttribute(614, "class", "col");
				if (cartSummaryData != null)
				{
					builder.OpenComponent<CartSummaryComponent>(615);
					builder.AddAttribute(616, "cartSummaryData", cartSummaryData);
					builder.CloseComponent();
				}
				builder.CloseElement();

				builder.OpenElement(617, "div");
				builder.AddAttribute(618, "class", "col-12 col-sm-6 h-100");
				if ((cartDisplays?.Count ?? 0) > 0)
				{
					builder.OpenComponent<PaymentComponent>(619);
					builder.AddAttribute(620, "PaymentTerms", PaymentTerms);
					builder.AddAttribute(621, "OnPaymentTermsChange", (Action<string>)(newTerms => analytics.TrackAddPaymentInfoEvent(cartSummaryData.ProductSubTotal.GetValueOrDefault(), newTerms)));
					builder.AddComponentReferenceCapture(622, value => paymentComp = (PaymentComponent)value);
					builder.CloseComponent();
				}
				builder.CloseElement();

				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
			}
		#endregion
		/// <summary>
		/// Unsubscribes from cart state changes so the shared CartState stops calling
		/// CartChangeHandler on this page after it is gone.
		/// </summary>
		async ValueTask IAsyncDisposable.DisposeAsync()
		{
			_appState.CartState.OnCartStateChangedAsync -= CartChangeHandler;
		}
	}
}
