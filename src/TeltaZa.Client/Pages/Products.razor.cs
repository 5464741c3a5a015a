/*
 * Shows the product search page as a grid with a site filter, a filter header that shows the
 * loading state and result count, and a list of product cards. Searching waits for the app state
 * to finish initializing: it starts at once if that is already done, and otherwise runs from the
 * init events. After that it reruns on navigation and customer account changes. InitiateSearch
 * reads the parameters from the URL, skips repeat work, cancels the older token and starts Search
 * without awaiting it. Search posts the criteria, stores the results and sorts them with
 * SortProducts, which also reruns alone when the sort changes. Dispose detaches every handler that
 * either start path added.
 */
using TeltaZa.Shared.Models;
using TeltaZa.Shared.Models.Products;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using System.Text.Encodings.Web;
using System.Net.Http.Json;
using TeltaZa.Client.Code;
using TeltaZa.Client.Shared.Filters;
using TeltaZa.Client.Shared.Nav;
using TeltaZa.Client.Shared.Products;
using TeltaZa.Shared;
using FluentValidation.Results;
using Microsoft.FeatureManagement;
using Task = System.Threading.Tasks.Task;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace TeltaZa.Client.Pages
{
    [Route("/products")]
    public class Products : ComponentBase, IDisposable
    {
        [Inject] private Analytics analytics { get; set; }
        [Inject] private AppState appState { get; set; }
        [Inject] private AuthenticationStateProvider authState { get; set; }
        [Inject] private NavigationManager navManager { get; set; }
        [Inject] private HttpClient httpClient { get; set; }


        private string currentApiUri = string.Empty;
        /// <summary>
        /// Set from the start of a search until it finishes, and during a re-sort. While true, the
        /// spinner replaces both the error and the cards.
        /// </summary>
        private bool ResultsAreLoading;
        /// <summary>
        /// Null means no error. Only the catch in Search sets it, and a completed search clears it.
        /// </summary>
        private string ErrorMessage;
        /// <summary>
        /// The unsorted response, which feeds the header count and analytics. OrderedSearchResults
        /// is what the cards render.
        /// </summary>
        public List<ProductSearchResultFamily> SearchResults = new();
        public List<ProductSearchResultFamily> OrderedSearchResults = new();
        /// <summary>
        /// A new source is made for each search and set back to null once a search ends, so only a
        /// search still running can be cancelled.
        /// </summary>
        private CancellationTokenSource cancelTokenSource;

        /// <summary>
        /// The fixed sequence numbers let the diff match each element between renders. The products
        /// area shows loading first, then the error, and then the cards.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "products-grid");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "grid-area: filters-left;");
            builder.OpenComponent<SiteFilter>(4);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "style", "grid-area: filters-top;");
            builder.AddAttribute(7, "class", "filters-top");
            builder.OpenComponent<FiltersHeader>(8);
            builder.AddAttribute(9, "ResultsAreLoading", (object)ResultsAreLoading);
            builder.AddAttribute(10, "ResultCount", (object)SearchResults.Count);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "style", "grid-area: products;");
            builder.AddAttribute(13, "class", "mt-2");
            if (ResultsAreLoading)
            {
                builder.AddMarkupContent(14, "<div class=\"text-center\"><div class=\"spinner-border\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></div>");
            }
            else if (ErrorMessage != null)
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "d-flex justify-content-center text-danger");
                builder.AddContent(17, ErrorMessage);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(18, "div");
                // When the browser raises loadend on this container, OnResultsLoaded sends the
                // list-view analytics.
                builder.AddAttribute(19, "onloadend", EventCallback.Factory.Create<ProgressEventArgs>(this, OnResultsLoaded));
                builder.AddAttribute(20, "class", "product-cards-container px-4");
                for (int index = 0; index < OrderedSearchResults.Count(); index++)
                {
                    var productFamily = OrderedSearchResults[index];
                    builder.OpenComponent<ProductCardComponent>(21);
                    // Keying on the family object keeps each card's component instance tied to its
                    // family when the sort changes, instead of rebinding the cards by position.
                    builder.SetKey(productFamily);
                    builder.AddAttribute(22, "productFamily", (object)productFamily);
                    builder.AddAttribute(23, "AnalyticsListId", "search");
                    builder.AddAttribute(24, "AnalyticsListName", "Search");
                    // The index is the position in the sorted list, so analytics reports the order
                    // the user actually sees.
                    builder.AddAttribute(25, "AnalyticsListIndex", (object)(int?)index);
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // When the state is ready, subscribe and search now. Otherwise show the spinner and
            // let the appState events run the same two steps later.
            if (appState.IsInitialized)
            {
                AddSubs();
                await InitiateSearch();
            }
            else
            {
                ResultsAreLoading = true;
                appState.OnInitialized += AddSubs;
                appState.OnInitializedAsync += InitiateSearch;
            }
        }

        private string collapseClass
        {
            get
            {
                // Removes every "d-none" from the shared class string, so "collapse d-none"
                // becomes "collapse ".
                return appState.SearchState.filtersCollapseClass.Replace("d-none", "");
            }
        }

        private void HandleLocationChange(object sender, LocationChangedEventArgs e)
        {
            // InvokeAsync runs the search and the re-render on the component's dispatcher, because
            // this is an event handler and not a lifecycle method.
            InvokeAsync(async () =>
            {
                await InitiateSearch();
                StateHasChanged();
            });
        }

        /// <summary>
        /// Each handler added here is removed in Dispose. The init path can call this only once,
        /// because OnInitializedAsync runs once.
        /// </summary>
        private void AddSubs()
        {
            navManager.LocationChanged += HandleLocationChange;
            appState.SearchState.OnSortStateChanged += HandleSortStateChange;
            appState.CustomerAccountState.OnCustomerAccountChangedAsync += InitiateSearch;
            appState.SearchState.OnCollapseFilterClassChange += UpdateFilterState;
        }

        private void UpdateFilterState()
        {
            StateHasChanged();
        }

        private string GetCustomerParametersAsUri()
        {
            // Refreshes the account-based values before reading them, so the query reflects the
            // current customer.
            appState.SearchState.SetCustomerAccountInfo();

            var searchParameters = appState.SearchState.GetSearchParameters();

            var queryParamDict = new List<KeyValuePair<string, string>>
            {
                new ("Site", searchParameters.Site),
                new ("SiteID", searchParameters.SiteID),
                new ("Channel", searchParameters.Channel)
            };
            // Starting from an empty base gives just the encoded query, such as
            // "?Site=a&SiteID=b&Channel=c".
            return QueryHelpers.AddQueryString(string.Empty, queryParamDict);
        }

        public async Task InitiateSearch()
        {
            appState.SearchState.SetParametersFromUrl(navManager);
            var apiUri = "/apis/product/products/search?api-version=2.1";
            var searchParameters = appState.SearchState.GetSearchParameters();
            // A repeat of the last completed search is skipped only if it returned results. An
            // empty result always fetches again.
            if (searchParameters == appState.SearchState.LastSearchParamaters && SearchResults != null && SearchResults.Count > 0)
            {
                return;
            }
            if (cancelTokenSource != null)
            {
                // Search checks the token only after the POST returns, so the older request still
                // finishes but its results are thrown away.
                cancelTokenSource.Cancel();
            }
            cancelTokenSource = new CancellationTokenSource();
            // Not awaited: the caller goes on at once, and Search shows its own progress and
            // results through StateHasChanged.
            Search(apiUri, cancelTokenSource.Token);
        }

        public async Task Search(string ApiUri, CancellationToken cancellationToken)
        {
            try
            {
                ResultsAreLoading = true;
                StateHasChanged();
                var searchParameters = appState.SearchState.GetSearchParameters();
                
                // The anonymous object becomes the JSON body, and its member names are the field
                // names. Null prices are sent as -1, QueryID and SizeRun are sent as strings, and
                // Availability is sent as its description text.
                var searchCriteria = new
                {
                    searchParameters.Site,
                    searchParameters.SiteID,
                    searchParameters.Channel,
                    Keywords = searchParameters.Keywords.Trim(),
                    searchParameters.TagIDs,
                    queryID = searchParameters.QueryID.ToString(),
                    MinPrice = searchParameters.MinPrice.HasValue ? searchParameters.MinPrice : -1,
                    MaxPrice = searchParameters.MaxPrice.HasValue ? searchParameters.MaxPrice : -1,
                    searchParameters.PriceType,
                    searchParameters.Warehouse,
                    Availability = searchParameters.Availability.GetDescription(),
                    searchParameters.AvailableBy,
                    searchParameters.Discount,
                    searchParameters.CustomerTypes,
                    sizeRuns = searchParameters.SizeRun.ToString(),
                    searchParameters.PartnerStylesOnly
                };
                // Tracked before the request, so even searches that fail are recorded.
                analytics.TrackSearchEvent(searchCriteria.Keywords, searchCriteria);
                var response = await httpClient.PostAsJsonAsync(ApiUri, searchCriteria);

                // A newer search owns the loading flag and the token, so a cancelled search
                // returns without touching them.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // A failure status gives an empty list, not an error message, and a null body does
                // the same.
                if (response.IsSuccessStatusCode)
                {
                    var results = await response.Content.ReadFromJsonAsync<List<ProductSearchResultFamily>>();
                    SearchResults = results ?? new();
                }
                else
                {
                    SearchResults = new();
                }
                OrderedSearchResults = SortProducts();
                // Stored only here. A search that throws never updates it, so the next call
                // repeats that search.
                appState.SearchState.LastSearchParamaters = searchParameters;
                ResultsAreLoading = false;
                cancelTokenSource = null;
                ErrorMessage = null;
                StateHasChanged();
            }
            catch (Exception)
            {
                cancelTokenSource = null;
                ResultsAreLoading = false;
                ErrorMessage = "An error was encountered while retrieving products.";
                StateHasChanged();
            }
        }

        /// <summary>
        /// Re-sorts the results already in memory and makes no new request.
        /// </summary>
        private void HandleSortStateChange()
        {
            ResultsAreLoading = true;
            StateHasChanged();
            OrderedSearchResults = SortProducts();
            ResultsAreLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Category and any unknown sort return SearchResults itself, not a copy. The name sorts
        /// use each family's first product's MaterialDescription. The price sorts use each family's
        /// highest product Price: families with prices {10, 25} and {20} sort ascending with {20}
        /// first, since 20 &lt; 25. The name and price sorts expect every family to have at least
        /// one product.
        /// </summary>
        private List<ProductSearchResultFamily> SortProducts()
        {
            var sortType = appState.SearchState.SortState;
            List<ProductSearchResultFamily> orderedSearchResults;
            switch (sortType)
            {
                case SortType.Category:
                    orderedSearchResults = SearchResults;
                    break;
                case SortType.StyleNameAscending:
                    orderedSearchResults = SearchResults.OrderBy(x => x.Products.First().MaterialDescription).ToList();
                    break;
                case SortType.StyleNameDescending:
                    orderedSearchResults = SearchResults.OrderByDescending(x => x.Products.First().MaterialDescription).ToList();
                    break;
                case SortType.PriceAscending:
                    orderedSearchResults = SearchResults.OrderBy(x => x.Products.Max(a=>a.Price)).ToList();
                    break;
                case SortType.PriceDescending:
                    orderedSearchResults = SearchResults.OrderByDescending(x => x.Products.Max(a => a.Price)).ToList();
                    break;
                default:
                    orderedSearchResults = SearchResults;
                    break;
            }
            return orderedSearchResults;
        }

        private void OnResultsLoaded()
        {
            // Flattens every family's products in response order, not the displayed sort order.
            var products = SearchResults.SelectMany(r => r.Products).ToList();
            analytics.TrackViewItemListEvent("search", "Search", products);
        }

        /// <summary>
        /// Detaches the handlers from both start paths, so appState and navManager no longer call
        /// into the disposed page.
        /// </summary>
        public void Dispose()
        {
            appState.OnInitializedAsync -= InitiateSearch;
            navManager.LocationChanged -= HandleLocationChange;
            appState.SearchState.OnSortStateChanged -= HandleSortStateChange;
            appState.CustomerAccountState.OnCustomerAccountChangedAsync -= InitiateSearch;
            appState.SearchState.OnCollapseFilterClassChange -= UpdateFilterState;
            appState.OnInitialized -= AddSubs;
        }
    }
}
