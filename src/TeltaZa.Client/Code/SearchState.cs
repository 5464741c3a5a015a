/*
 * Keeps the product search behind the filter panel, as one live ProductSearchParameters object.
 * Every filter setter goes through Change, which updates the object, raises OnSearchStateChanged
 * and then raises OnSearchShouldOccur. Keywords are stored without any event. The search
 * round-trips through the URL: GetQueryParametersAsUri writes only the non-default values, and
 * SetParametersFromUrl rebuilds a fresh object from them. A new parameters object lacks the
 * account's Site, SiteID and Channel, so SetCustomerAccountInfo is reapplied after each
 * replacement.
 */
using System.Globalization;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using TeltaZa.Shared.Models;
using TeltaZa.Shared.Models.Filter;

namespace TeltaZa.Client.Code;

/// <summary>
/// The product search the filters describe. Each filter change updates the parameters, tells
/// OnSearchStateChanged and asks for a search (OnSearchShouldOccur); the search itself travels in
/// the /products URL (GetQueryParametersAsUri) and is read back from it (SetParametersFromUrl).
/// Site, SiteID and Channel come from the current customer account.
/// </summary>
public class SearchState
{
    /// <summary>
    /// These are local-storage keys. The account-changed flag is set true by SetAcctChanged and
    /// false by UpdateSearchFromAccount. The filter options are written by SetFlatFilterOptions.
    /// </summary>
    private const string AcctChangedKey = "AcctChanged";
    private const string FilterOptionsKey = "FilterOptions";

    private readonly ILocalStorageService _localStorage;
    private readonly HttpClient _httpClient;
    private readonly AppState _appState;
    /// <summary>
    /// GetSearchParameters hands out this same object, so changes made through that reference raise
    /// no events. ResetSearchParameters and SetParametersFromUrl replace the object rather than
    /// mutate it.
    /// </summary>
    private ProductSearchParameters _parameters = new();
    private string _filtersCollapseClass = "filters-unanimated-show";

    public event Action? OnSearchStateChanged;
    public event Action? OnSearchShouldOccur;
    public event Action? OnCollapseFilterClassChange;
    public event Action? OnSortStateChanged;

    public SearchState(ILocalStorageService localStorage, HttpClient httpClient, AppState appState)
    {
        _localStorage = localStorage;
        _httpClient = httpClient;
        _appState = appState;
    }

    /// <summary>The parameters of the last search that completed.</summary>
    public ProductSearchParameters? LastSearchParamaters { get; set; }

    /// <summary>Set when the filter panel must clear its checked options.</summary>
    public bool ForceFilterReset { get; set; }

    public string filtersCollapseClass
    {
        get => _filtersCollapseClass;
        // The event fires on every assignment, even when the value is unchanged.
        set
        {
            _filtersCollapseClass = value;
            OnCollapseFilterClassChange?.Invoke();
        }
    }

    private SortType _sortState = SortType.Category;

    /// <summary>The order the results are shown in; setting it tells OnSortStateChanged.</summary>
    public SortType SortState
    {
        get => _sortState;
        // The event fires on every assignment. SortState is not written to the query string, and
        // setting it does not raise OnSearchShouldOccur.
        set
        {
            _sortState = value;
            OnSortStateChanged?.Invoke();
        }
    }

    public ProductSearchParameters GetSearchParameters() => _parameters;

    /// <summary>Marks the account as changed, so the next search takes the new account's site.</summary>
    public Task SetAcctChanged() => _localStorage.SetItemAsync(AcctChangedKey, true).AsTask();

    /// <summary>
    /// Site, SiteID and Channel come from the current account, not from the URL or the defaults, so
    /// this must run after any new parameters object is created.
    /// </summary>
    public void SetCustomerAccountInfo()
    {
        var account = _appState.CustomerAccountState.GetCurrentCustomerAccount();
        _parameters.Site = account.Site;
        _parameters.SiteID = account.SiteId;
        _parameters.Channel = account.Channel;
    }

    public async Task UpdateSearchFromAccount()
    {
        SetCustomerAccountInfo();
        await _localStorage.SetItemAsync(AcctChangedKey, false);
    }

    public Task SetFlatFilterOptions(FilterOptions filterOptions) =>
        _localStorage.SetItemAsync(FilterOptionsKey, filterOptions).AsTask();

    /// <summary>
    /// Unlike the filter setters, this only stores the keywords, turning null into empty, and
    /// raises no event; the caller decides when to search.
    /// </summary>
    public void SaveKeywords(string keywords) => _parameters.Keywords = keywords ?? string.Empty;

    /// <summary>
    /// Duplicate tags are dropped before storing, so [2, 2, 5] becomes [2, 5]. This setter and the
    /// ones below go through Change, so each one both notifies and asks for a search.
    /// </summary>
    public void SaveTagIds(List<int> tagIds) => Change(p => p.TagIDs = tagIds.Distinct().ToList());
    public void SaveMinPrice(decimal? price) => Change(p => p.MinPrice = price);
    public void SaveMaxPrice(decimal? price) => Change(p => p.MaxPrice = price);
    public void SetRegularPrice(bool value) => Change(p => p.RegularPrice = value);
    public void SetSalesPrice(bool value) => Change(p => p.SalesPrice = value);
    public void SetSizeRun(int sizeRun) => Change(p => p.SizeRun = sizeRun);
    public void SetPartnersOnly(bool value) => Change(p => p.PartnerStylesOnly = value);

    /// <summary>
    /// Adding a warehouse that is already listed leaves the list unchanged but still raises both
    /// events.
    /// </summary>
    public void AddWarehouse(string warehouse) => Change(p =>
    {
        if (!p.Warehouse.Contains(warehouse))
            p.Warehouse.Add(warehouse);
    });

    public void RemoveWarehouse(string warehouse) => Change(p => p.Warehouse.Remove(warehouse));

    public void SetAvailability(ProductAvailability availability, DateTime? availableBy) => Change(p =>
    {
        p.Availability = availability;
        p.AvailableBy = availableBy;
    });

    /// <summary>Clears every filter and the keywords, and asks the filter panel to reset.</summary>
    public void ResetSearchParameters()
    {
        ForceFilterReset = true;
        // The lambda ignores its argument and swaps in a fresh object. By the time Change raises
        // its events, they already see the reset parameters with the account fields restored.
        Change(p =>
        {
            _parameters = new ProductSearchParameters();
            SetCustomerAccountInfo();
        });
    }

    /// <summary>The search as a query string ("?Keywords=…&amp;TagIDs=1&amp;TagIDs=2…"), defaults left out.</summary>
    public string GetQueryParametersAsUri()
    {
        var p = _parameters;
        var query = new List<string>();
        // Values are formatted with the invariant culture and then escaped, so 10.5 stays "10.5"
        // and a keyword containing spaces or & survives. Booleans come out as "True"/"False" and
        // enums as their names, which are the forms SetParametersFromUrl reads back.
        void Add(string key, object value) => query.Add($"{key}={Uri.EscapeDataString(Convert.ToString(value, CultureInfo.InvariantCulture)!)}");
        if (!string.IsNullOrWhiteSpace(p.Keywords)) Add("Keywords", p.Keywords.Trim());
        // List values repeat the key: TagIDs [3, 5] with MinPrice 10.5 gives
        // "?TagIDs=3&TagIDs=5&MinPrice=10.5".
        p.TagIDs.ForEach(t => Add("TagIDs", t));
        if (p.MinPrice.HasValue) Add("MinPrice", p.MinPrice.Value);
        if (p.MaxPrice.HasValue) Add("MaxPrice", p.MaxPrice.Value);
        p.Warehouse.ForEach(w => Add("Warehouse", w));
        if (p.Availability != ProductAvailability.Noset) Add("Availability", p.Availability);
        if (p.AvailableBy.HasValue) Add("AvailableBy", p.AvailableBy.Value.ToString("yyyy-MM-dd"));
        // Both price flags are read back as true unless present, so only a false one is written.
        // SizeRun 0 and a PriceType equal to a new instance's default are likewise left out.
        if (!p.SalesPrice) Add("SalesPrice", false);
        if (!p.RegularPrice) Add("RegularPrice", false);
        if (p.SizeRun > 0) Add("SizeRun", p.SizeRun);
        if (p.PartnerStylesOnly) Add("PartnerStylesOnly", true);
        if (p.PriceType != new ProductSearchParameters().PriceType) Add("PriceType", p.PriceType);
        // With no filters set this returns an empty string rather than a lone "?".
        return query.Count == 0 ? string.Empty : "?" + string.Join("&", query);
    }

    /// <summary>Reads the search from the current URL's query; what it leaves out is the default.</summary>
    public void SetParametersFromUrl(NavigationManager navigationManager)
    {
        var query = QueryHelpers.ParseQuery(new Uri(navigationManager.Uri).Query);
        // When a key repeats, StringValues.ToString joins its values with commas, so this helper
        // suits only single-valued keys.
        string? One(string key) => query.TryGetValue(key, out var v) ? v.ToString() : null;
        // Malformed values fall back to defaults instead of throwing. For example,
        // TagIDs=3&TagIDs=x&TagIDs=3 gives [3], a bad MinPrice gives null, and an unknown
        // Availability gives Noset. SalesPrice and RegularPrice are true unless exactly "False",
        // and PartnerStylesOnly is true only when exactly "True".
        var p = new ProductSearchParameters
        {
            Keywords = One("Keywords") ?? string.Empty,
            TagIDs = query.TryGetValue("TagIDs", out var tags) ? tags.Select(t => int.TryParse(t, out var id) ? id : (int?)null).OfType<int>().Distinct().ToList() : new(),
            MinPrice = decimal.TryParse(One("MinPrice"), CultureInfo.InvariantCulture, out var min) ? min : null,
            MaxPrice = decimal.TryParse(One("MaxPrice"), CultureInfo.InvariantCulture, out var max) ? max : null,
            Warehouse = query.TryGetValue("Warehouse", out var warehouses) ? warehouses.Where(w => !string.IsNullOrEmpty(w)).Select(w => w!).ToList() : new(),
            Availability = Enum.TryParse<ProductAvailability>(One("Availability"), out var availability) ? availability : ProductAvailability.Noset,
            AvailableBy = DateTime.TryParse(One("AvailableBy"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var by) ? by : null,
            SalesPrice = One("SalesPrice") != "False",
            RegularPrice = One("RegularPrice") != "False",
            SizeRun = int.TryParse(One("SizeRun"), out var sizeRun) ? sizeRun : 0,
            PartnerStylesOnly = One("PartnerStylesOnly") == "True",
            PriceType = One("PriceType") ?? new ProductSearchParameters().PriceType,
        };
        _parameters = p;
        SetCustomerAccountInfo();
        // Only OnSearchStateChanged fires here, not OnSearchShouldOccur, so reading the URL does
        // not by itself request another search.
        OnSearchStateChanged?.Invoke();
    }

    /// <summary>
    /// The change is applied before either event fires, so state listeners and the search request
    /// both see the updated parameters.
    /// </summary>
    private void Change(Action<ProductSearchParameters> change)
    {
        change(_parameters);
        OnSearchStateChanged?.Invoke();
        OnSearchShouldOccur?.Invoke();
    }
}
