/*
 * Sends named analytics events, each enriched with details of the current customer account, and
 * records a login event when the signed-in account changes. Each public Track method builds a
 * payload and passes it to TrackEvent, which runs TrackEventAsync on the thread pool and logs any
 * fault both locally and to the server. TrackEventAsync merges the payload with customer fields,
 * writes it to the console, and forwards it to the analytics service only in production. The
 * constructor subscribes to account changes and Dispose removes that subscription.
 */
using System.ComponentModel;
using System.Dynamic;
using Blazor.Analytics;
using Blazored.LocalStorage;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Products;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Logging;

namespace TeltaZa.Client.Code;

public class Analytics : IDisposable
{
    private IWebAssemblyHostEnvironment _env;
    private ILocalStorageService _localStorage;
    private IAnalytics _analytics;
    private AppState _appState;
    private AuthenticationStateProvider _authState;
    private ILogger<Analytics> _logger;

    public Analytics(IWebAssemblyHostEnvironment env, ILocalStorageService localStorage, IAnalytics analytics, AppState appState, AuthenticationStateProvider authState, ILogger<Analytics> logger)
    {
        _env = env;
        _localStorage = localStorage;
        _analytics = analytics;
        _appState = appState;
        _authState = authState;
        _logger = logger;

        // This handler must be detached in Dispose; otherwise the shared AppState keeps calling it
        // after this instance is gone.
        _appState.CustomerAccountState.OnCustomerAccountChangedAsync += CustomerAccountState_OnCustomerAccountChangedAsync;
    }

    public void Dispose()
    {
        _appState.CustomerAccountState.OnCustomerAccountChangedAsync -= CustomerAccountState_OnCustomerAccountChangedAsync;
    }

    /// <summary>
    /// Keeps a stored account id in local storage so that login is tracked once for each distinct
    /// signed-in account. For example, with 42 stored, a change to 42 tracks nothing, while a
    /// change to 57 stores 57 and tracks login.
    /// </summary>
    async Task CustomerAccountState_OnCustomerAccountChangedAsync()
    {
        // A missing account id is reported as user_id 0.
        var accountId = _appState.CustomerAccountState.AccountID ?? 0;

        var isPreviousAccountIdStored = await _localStorage.ContainKeyAsync("CB-Analytics-Account-Id");

        // The global user_id is updated on every change, before the guest check, so guests and
        // signed-out users are also tagged.
        await _analytics.ConfigureGlobalConfigData(new Dictionary<string, object>
        {
            { "user_id", accountId }
        });

        // An account named "Guest" is treated as signed out. Clearing the stored id means the next
        // real sign-in counts as a new login, even for the same account.
        if (!_appState.CustomerAccountState.AccountIsLoggedIn || _appState.CustomerAccountState.GetCurrentCustomerAccount().Name == "Guest")
        {
            if (isPreviousAccountIdStored)
            {
                await _localStorage.RemoveItemAsync("CB-Analytics-Account-Id");
            }

            return;
        }

        // If this is the same account that hasn't been logged out, no need to do anything
        if (isPreviousAccountIdStored)
        {
            var previousAccountId = await _localStorage.GetItemAsync<int>("CB-Analytics-Account-Id");

            if (previousAccountId == accountId)
            {
                return;
            }

            // Both branches store the new id before the login event is tracked.
            await _localStorage.SetItemAsync("CB-Analytics-Account-Id", accountId);
        }
        else
        {
            await _localStorage.SetItemAsync("CB-Analytics-Account-Id", accountId);
        }

        await TrackEventAsync("login");
    }

    /// <summary>
    /// Builds the payload from the caller's data plus the customer fields. The customer fields are
    /// merged last, so they replace any caller keys with the same name.
    /// </summary>
    async Task TrackEventAsync(string eventName, object eventData = null)
    {
        var customerState = _appState.CustomerAccountState;
        var customer = customerState.GetCurrentCustomerAccount();
        
        // _appState.CustomerAccountState.currency is in 'CAD(CAD $)' format and we only need the "CAD" part
        var currency = _appState.CustomerAccountState.currency.Substring(0, 3);
        var authState = await _authState.GetAuthenticationStateAsync();
        // Uses the first claim of type "role"; the value is null when there is none.
        var roleString = authState.User.Claims.FirstOrDefault(x => x.Type == "role")?.Value;

        var args = ToExpandoObject(eventData, new
        {
            customer_nickname = customer.Name,
            customer_account_id = customerState.AccountID,
            customer_user_id = customerState.UserId,
            customer_sap_customer_number = customer.SAPCustomerNumber,
            customer_group = customer.CustomerGroup,
            customer_type = customer.CustomerType,
            customer_role = roleString,
            customer_currency = currency,
        });
        
        // Every event is written to the console in all environments.
        Console.WriteLine($"{eventName} {System.Text.Json.JsonSerializer.Serialize(args)}");

        // The event reaches the analytics service only in production.
        if (_env.IsProduction())
        {
            await _analytics.TrackEvent(eventName, args);
        }
    }

    /// <summary>
    /// The continuation runs only if tracking faulted. Flatten unwraps nested aggregate exceptions
    /// before logging. Callers in this class ignore the returned task.
    /// </summary>
    public Task TrackEvent(string eventName, object eventData = null)
    {
        return Task.Run(() =>
        {
            return TrackEventAsync(eventName, eventData);
        })
        .ContinueWith(async t =>
        {
            var error = t.Exception?.Flatten();
            _logger?.LogError(error, "Unknown Analytics error for {eventName}", eventName);
            await App.LogErrorToServer(error, "Unknown Analytics error for " + eventName);
        }, TaskContinuationOptions.OnlyOnFaulted);
    }

    public void TrackSearchEvent(string searchTerm, object eventData = null)
    {
        // The search term goes first, so a search_term key in eventData replaces it.
        var data = ToExpandoObject(eventData, new { search_term = searchTerm });
        TrackEvent("search", data);
    }

    public void TrackViewItemListEvent(string item_list_id, string item_list_name, List<ProductDecorationBase> products)
    {
        // Each product gets its zero-based position in the list, so the third product has Index 2.
        TrackEvent("view_item_list", new
        {
            item_list_id,
            item_list_name,
            items = products.Select((product, i) => (AnalyticsItem)product with { Index = i }).ToList()
        });
    }

    public void TrackSelectItemEvent(string item_list_id, string item_list_name, int index, ProductDecorationBase product)
    {
        // The caller supplies the index, which should match the position used in the matching
        // view_item_list event.
        TrackEvent("select_item", new
        {
            item_list_id,
            item_list_name,
            items = new List<AnalyticsItem> { (AnalyticsItem)product with { Index = index } }
        });
    }

    public void TrackViewItemEvent(AnalyticsItem item)
    {
        TrackEvent("view_item", new
        {
            items = new List<AnalyticsItem> { item },
            value = item.Price
        });
    }

    public void TrackViewStyleInfo(AnalyticsItem item)
    {
        TrackEvent("view_style_info", new
        {
            items = new List<AnalyticsItem> { item }
        });
    }

    public void TrackAddToCartEvent(AnalyticsItem item, decimal value)
    {
        TrackEvent("add_to_cart", new
        {
            items = new List<AnalyticsItem> { item },
            value
        });
    }
    /// <summary>
    /// Private overload shared by the public cart-line overload below.
    /// </summary>
    void TrackRemoveFromCartEvent(List<AnalyticsItem> items, decimal value)
    {
        TrackEvent("remove_from_cart", new
        {
            items,
            value
        });
    }

    public void TrackRemoveFromCartEvent(CartDisplay cartDisplay)
    {
        // The value is units times price; for example, 3 units at 12.50 gives 37.50.
        TrackRemoveFromCartEvent(new List<AnalyticsItem> { (AnalyticsItem)cartDisplay }, cartDisplay.TotalUnits * cartDisplay.Price);
    }

    /// <summary>
    /// Takes a snapshot of the cart at call time, indexed from zero in display order.
    /// </summary>
    List<AnalyticsItem> GetCartItems()
    {
        return _appState.CartState.CartDisplays.Select((c, i) => (AnalyticsItem)c with { Index = i }).ToList();
    }

    public void TrackViewCartEvent(decimal value)
    {
        // The value comes from the caller and is not derived from the cart items.
        TrackEvent("view_cart", new
        {
            items = GetCartItems(),
            value
        });
    }

    public void TrackBeginCheckoutEvent(decimal value)
    {
        TrackEvent("begin_checkout", new
        {
            items = GetCartItems(),
            value
        });
    }

    public void TrackAddShippingInfoEvent(decimal value, string shipping_tier)
    {
        TrackEvent("add_shipping_info", new
        {
            items = GetCartItems(),
            value,
            shipping_tier
        });
    }

    public void TrackAddPaymentInfoEvent(decimal value, string payment_type)
    {
        TrackEvent("add_payment_info", new
        {
            items = GetCartItems(),
            value,
            payment_type
        });
    }

    /// <summary>
    /// Tax and shipping default to zero and are sent separately; they are not added to value.
    /// </summary>
    public void TrackPurchaseEvent(decimal transaction_id, List<CartDisplay> cartDisplays, decimal tax = 0, decimal shipping = 0)
    {
        var items = cartDisplays.Select((c, i) => (AnalyticsItem)c with { Index = i }).ToList();
        // Value is the sum of quantity times price. For example, 2 × 10 plus 1 × 5 gives 25. Lines
        // whose product is null add nothing.
        var value = items.Sum(x => x.Quantity * x.Price) ?? 0;

        TrackEvent("purchase", new
        {
            transaction_id,
            items,
            value,
            tax,
            shipping
        });
    }

    public void TrackLogoDropDownload(string logo_number, string material_color)
    {
        // Sends only the logo number and material color, alongside the customer fields added
        // later.
        TrackEvent("download_logodrop", new
        {
            logo_number,
            material_color
        });
    }


    public void TrackIdeaBoardCreate(string board_name)
    {
        // The board name is the only event-specific field.
        TrackEvent("create_ideaboard", new { board_name });
    }

    public void TrackIdeaBoardDownload(string board_name)
    {
        TrackEvent("download_ideaboard", new { board_name });
    }

    public void TrackIdeaBoardShare(string board_name)
    {
        TrackEvent("share_ideaboard", new { board_name });
    }

    public void TrackMakePaymentClick()
    {
        // An empty payload, so the event carries only the customer fields.
        TrackEvent("click_make_payment", new { });
    }

    /// <summary>
    /// Merges objects into one dynamic object in argument order, and later keys overwrite earlier
    /// ones. Null arguments are skipped. Expando entries are copied key by key, and any other
    /// object contributes its public property values by name.
    /// </summary>
    static ExpandoObject ToExpandoObject(params object[] objects)
    {
        IDictionary<string, object> eo = new ExpandoObject();

        foreach (var o in objects)
        {
            if (o is null)
            {
                continue;
            }

            if (o is ExpandoObject exp)
            {
                foreach (var (key, value) in exp)
                {
                    eo[key] = value;
                }
                continue;
            }

            foreach (var prop in TypeDescriptor.GetProperties(o.GetType()).OfType<PropertyDescriptor>())
            {
                eo[prop.Name] = prop.GetValue(o);
            }
        }

        return (ExpandoObject)eo;
    }
}
