/*
 * Runs a quick-add panel that searches products by keyword, lets the user pick a material and then
 * its colors, and builds add-to-cart requests for the chosen colors. Search rewrites the query and
 * calls the product search API with the current customer account's site and channel. It then
 * groups the results into selectable materials, and a single match goes straight to color
 * selection through SetMaterial. AddSelectedToCart turns the checked colors into
 * AddToCartParameters and sets State to AddingToCart. AddToCartCloseHandler removes each finished
 * entry and resets the selections and State once none remain.
 */
using TeltaZa.Client.Models;
using TeltaZa.Shared;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Products;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;

namespace TeltaZa.Client.Shared.Cart
{
    public partial class QuickAddComponent : ComponentBase
    {
        [Inject]
        private TeltaZa.Client.Code.AppState _appState { get; set; }

        [Inject]
        private HttpClient _httpClient { get; set; }

        public string _searchText { get; set; } = string.Empty;

        public List<AddToCartParameters> addToCartParameters { get; set; } = new List<AddToCartParameters>();

        public string SelectedMaterial = string.Empty;

        public enum QuickAddState
        {
            Sesarching,
            SelectingMaterial,
            SelectingColor,
            AddingToCart
        }

        public QuickAddState State = QuickAddState.Sesarching;

        public List<SelectedProductSearchResult>? MaterialColors { get; set; } = null;

        public List<SelectableMaterial>? Materials { get; set; } = null;

        /// <summary>
        /// Counts the checked colors, and yields 0 while MaterialColors is null, before any
        /// material has been chosen.
        /// </summary>
        public int SelectedCount { get { 
                if (MaterialColors == null)
                {
                    return 0;
                }
                return MaterialColors.Where(x => x.Selected).Count(); } }

        public class SelectedProductSearchResult : ProductSearchResult
        {
            public bool Selected;
        }

        public class SelectableMaterial
        {
            public SelectedProductSearchResult ParentMaterial { get; set; }

            public List<SelectedProductSearchResult> MaterailColors { get; set; }
        }




        /// <summary>
        /// Codes whose last character Search rewrites to "1" wherever they appear in the
        /// upper-cased query.
        /// </summary>
        public List<string> Mats = new()
        {
            "01000", "01002", "01003", "MRK01000", "MRK01002", "MRK01003", 
            "02000", "02002", "02003", "MRK02000", "MRK02002", "MRK02003", 
            "03000", "03002", "03003", "MRK03000", "MRK03002", "MRK03003", 
            "04000", "04002", "04003", "MRB04000", "MRB04002", "MRB04003"
        };

        public bool isLoading = false;
        public async Task InputKeyUp(KeyboardEventArgs e)
        {
            if (e.Code == "Enter" || e.Code == "NumpadEnter")
            {
                await Search();
            }
        }

        public bool isAdding = false;
        public async Task Search()
        {
            // Clears earlier results and raises isLoading before the request, so the view shows no
            // stale data while waiting.
            Materials = null;
            MaterialColors = null;
            isLoading = true;


            string Query = this._searchText.ToUpper();

            // For example, "mrk01000" upper-cases to "MRK01000". The "01000" entry matches first
            // and turns it into "MRK01001", so the later "MRK01000" entry no longer matches.
            Mats.ForEach(x =>
            {
                if (Query.Contains(x))
                {
                    Query = Query.Replace(x, x.Substring(0, x.Length - 1) + "1");
                }
            });

            var WMtSiteId = _appState.CustomerAccountState.GetCurrentCustomerAccount().WMTSiteId;
            var siteId = _appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId;
            var channel = _appState.CustomerAccountState.GetCurrentCustomerAccount().Channel;

            var Response = await _httpClient.GetAsync($"/apis/product/Products/Search?api-version=2.0&IncludeExt=true&Site={WMtSiteId}&SiteID={siteId}&Channel={channel}&Keywords={Query}");
            // isLoading is cleared whether or not the request succeeded; on failure Materials
            // stays null.
            isLoading = false;
            if (Response.IsSuccessStatusCode)
            {
                // Each inner list is one material with its colors, and its first element serves as
                // the parent material.
                var results = (await Response.Content.ReadFromJsonAsync<List<List<SelectedProductSearchResult>>>()).Select(x =>
                {
                    return new SelectableMaterial() { ParentMaterial = x.First(), MaterailColors = x };
                }).ToList();

                Materials = results;
                // When exactly one material comes back, the material-picking step is skipped.
                if (results.Count == 1)
                {
                    await SetMaterial(results.First());
                }
                StateHasChanged();
            }
        }

        public async Task SetMaterial(SelectableMaterial material)
        {
            // SelectedMaterial keeps the parent's number, while MaterialColors holds the list
            // whose Selected flags the checkboxes change.
            SelectedMaterial = material.ParentMaterial.MaterialNumber;
            MaterialColors = material.MaterailColors;
            State = QuickAddState.SelectingColor;
            StateHasChanged();
        }

        public async Task AddSelectedToCart()
        {
            List<LineLogo>? lineLogos = new List<LineLogo>();

            // Every parameter built below carries this same serialized empty logo list.
            string lineJson = System.Text.Json.JsonSerializer.Serialize(lineLogos);

            // Only checked colors become parameters. For basics-style numbers, the character at
            // index 7 is replaced by '0', so "ABCDEFG1XY" becomes "ABCDEFG0XY".
            addToCartParameters = this.MaterialColors.Where(x => x.Selected).Select(x =>
            {
                return new AddToCartParameters()
                {
                    CartDisplayID = null,
                    CartId = _appState.CartState.CartID,
                    SiteID = _appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId,
                    MaterialColor = x.MaterialNumber.IsBasicsStyle() ? x.MaterialNumber.Substring(0, 7) + 0 + x.MaterialNumber.Substring(8, x.MaterialNumber.Length - 8) : x.MaterialNumber,
                    MaterialDescription = x.MaterialDescription,
                    Logos = lineJson,
                    ShowColorDropDown = false
                };
            }).ToList();

            State = QuickAddState.AddingToCart;
        }

        public void AddToCartCloseHandler(string MaterialColor)
        {
            // Applies the same index-7 rewrite as AddSelectedToCart, so the key matches the
            // MaterialColor stored in the entry.
            string keyMaterial = MaterialColor.IsBasicsStyle() ? MaterialColor.Substring(0, 7) + 0 + MaterialColor.Substring(8, MaterialColor.Length - 8) : MaterialColor;

            var itemToRemove = addToCartParameters.FirstOrDefault(x =>
            {
                return x.MaterialColor == keyMaterial;
            });

            if (itemToRemove != null)
            {
                addToCartParameters.Remove(itemToRemove);
            }
            this.StateHasChanged();
            // Once every entry has been closed, all color selections are cleared and the panel
            // returns to searching.
            if (this.addToCartParameters.Count == 0)
            {
                foreach (var item in MaterialColors)
                {
                    item.Selected = false;
                }
                State = QuickAddState.Sesarching;
                StateHasChanged();
            }
        }
    }
}
