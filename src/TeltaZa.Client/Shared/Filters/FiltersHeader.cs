/*
 * Renders the result count, or "Searching..." while loading, and a sort select built from the
 * SortNames table. Choosing an option parses its value back into SortType and assigns it to
 * appState.SearchState.SortState. The component keeps no sort state of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Client.Code;

namespace TeltaZa.Client.Shared.Filters
{
    /// <summary>
    /// The bar above the product results: how many were found, and the sort order, which it
    /// sets on SearchState.SortState (the products page re-sorts on OnSortStateChanged).
    /// </summary>
    public class FiltersHeader : ComponentBase
    {
        [Inject]
        private AppState appState { get; set; }

        [Parameter]
        public bool ResultsAreLoading { get; set; }

        [Parameter]
        public int ResultCount { get; set; }

        /// <summary>
        /// This table supplies both the option order and the labels. Option values are the enum
        /// member names, so they round-trip through Enum.TryParse. A SortType missing from the
        /// table can't be chosen here.
        /// </summary>
        private static readonly Dictionary<SortType, string> SortNames = new()
        {
            { SortType.Category, "Featured" },
            { SortType.StyleNameAscending, "Name A-Z" },
            { SortType.StyleNameDescending, "Name Z-A" },
            { SortType.PriceAscending, "Price low to high" },
            { SortType.PriceDescending, "Price high to low" },
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-between px-4 pt-2");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "result-count");
            // Only exactly 1 uses the singular, so 0 gives "0 results" and 1 gives "1 result".
            builder.AddContent(4, ResultsAreLoading ? "Searching..." : $"{ResultCount} {(ResultCount == 1 ? "result" : "results")}");
            builder.CloseElement();
            builder.OpenElement(5, "label");
            builder.AddAttribute(6, "class", "d-flex align-items-center gap-2");
            builder.AddContent(7, "Sort by");
            builder.OpenElement(8, "select");
            builder.AddAttribute(9, "class", "form-select form-select-sm w-auto sort-select");
            // The select's value is the current SortState's name, which matches an option whenever
            // SortState is one of the listed members.
            builder.AddAttribute(10, "value", appState.SearchState.SortState.ToString());
            builder.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            {
                // If the value doesn't parse, SortState is left unchanged.
                if (Enum.TryParse<SortType>((string)e.Value, out var sort))
                    appState.SearchState.SortState = sort;
            }));
            foreach (var sort in SortNames)
            {
                builder.OpenElement(12, "option");
                builder.AddAttribute(13, "value", sort.Key.ToString());
                builder.AddContent(14, sort.Value);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
