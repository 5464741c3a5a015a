/*
 * Renders an add-to-cart panel for one material and color: a header with a color picker and
 * prices, availability tables by plant and date, quantity inputs and save or cancel buttons, all
 * built by hand with RenderTreeBuilder. On initialization it loads the cart display to edit from
 * CartState, the blackout list from blackoutItems.json, per-plant availability from the API and
 * the color options, then sets isLoaded so the spinner gives way to the panel. Quantities entered
 * here are stored in cartDisplay.NewQtyTable as strings shaped materialcolor_size_plant_qty, and
 * the total, validation and merge helpers read them back by splitting on underscores. A deep copy
 * taken after each load and each save lets Cancel, a color change and disposal roll unsaved
 * quantity edits back. SaveCartDisplay checks every quantity against that plant's availability
 * before handing the display to CartState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TeltaZa.Client.Code;
using TeltaZa.Client.Models;
using TeltaZa.Client.Shared.Products;
using TeltaZa.Shared.Models;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Logos;
using TeltaZa.Shared.Models.Products;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Blazored.Toast.Services;
using Blazored.Modal;
using Blazored.Modal.Services;
using TeltaZa.Shared;
using System.Web;
using FluentValidation;

namespace TeltaZa.Client.Shared.Cart
{
    /// <summary>
    /// Implements IAsyncDisposable so that disposal both reverts unsaved quantity edits and
    /// detaches the resize handler.
    /// </summary>
    public class AddToCartComponent : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Supplies the browser's inner width and a resize event; ScreenWidth is read from it to
        /// choose between the wide and the narrow table.
        /// </summary>
        [Inject]
        private BrowserResizeService resizeService { get; set; }
        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private IToastService toastService { get; set; }
        [Inject]
        private Analytics _analytics { get; set; }
        [Inject]
        private HttpClient _httpClient { get; set; }
        [Inject]
        private AppState _appState { get; set; }
        /// <summary>
        /// Color options for the header dropdown, rebuilt by LoadColors and left empty when the
        /// color request fails.
        /// </summary>
        private List<ProductColor> colors = new List<ProductColor>();
        /// <summary>
        /// Availability rows from every queried plant, trimmed in LoadAvailability to the sizes
        /// kept in Sizes; both tables group it by Plant and then by AvailableDate.
        /// </summary>
        private List<OrderedAvailItem> Availability = new List<OrderedAvailItem>();
        /// <summary>
        /// Size columns in display order, taken from the first plant's first date group and cut
        /// down to the keys of cartDisplay.QtyTable.
        /// </summary>
        private List<string> Sizes = new List<string>();
        /// <summary>
        /// Label shown beside the color chip; set to empty when no color matches Params.ColorCode.
        /// </summary>
        public String CurrentColor = String.Empty;
        public ProductColor CurrentProductColor = new ProductColor();
        /// <summary>
        /// Loaded once per initialization; stays empty when the request fails or the body
        /// deserializes to null.
        /// </summary>
        private List<BlackoutItem> blackoutItems = new List<BlackoutItem>();
        /// <summary>
        /// True when the current account's Country is "CA"; adds plant 0040 to the availability and
        /// color queries and puts that plant first in the wide table.
        /// </summary>
        private bool isCanada = false;
        [CascadingParameter] public BlazoredModalInstance blazoredModal { get; set; }
        [Parameter] public AddToCartParameters Params { get; set; }
        /// <summary>
        /// The display being edited; UpdateQuantity, SetLogos, MergeToSeattle and
        /// RestoreCartPreviousState all change it in place.
        /// </summary>
        public CartDisplay cartDisplay;
        /// <summary>
        /// Deep copy retaken after every LoadCartDisplay and every successful save;
        /// RestoreCartPreviousState reverts the quantity tables to it.
        /// </summary>
        private CartDisplay previousVersionOfCartDisplay { get; set; }
        /// <summary>
        /// Invoked after every quantity edit with the new total unit count from GetDisplayTotal.
        /// </summary>
        [Parameter] public Func<int, Task> HandleQuantityChange { get; set; }
        [Parameter] public bool IsLoadingPrice { get; set; } = false;
        /// <summary>
        /// When set, shown as the item total and divided by the unit count for the per-unit price.
        /// </summary>
        [Parameter] public decimal? TotalPriceOverride { get; set; } = null;
        /// <summary>
        /// Receives Material + Color of the edited display on both save and cancel.
        /// </summary>
        [Parameter] public Action<string> OnClose { get; set; }

        /// <summary>
        /// A spinner is rendered until loading finishes. The regions scope sequence numbers, so
        /// each helper can number its own frames from 0 without clashing with the numbers used
        /// here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!isLoaded)
            {
                builder.AddMarkupContent(0, "<div class=\"row\"><div class=\"col-md-6 offset-md-3 text-center\"><div class=\"spinner-border\" style=\"width: 3rem; height: 3rem;\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></div></div>");
                return;
            }

            builder.OpenRegion(1);
            RenderHeader(builder);
            builder.CloseRegion();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-body flowover");
            // Widths above 767 get the wide table, anything else the narrow one; ScreenWidth stays
            // 0 until OnAfterRenderAsync measures it, so the narrow layout is chosen until then.
            if (ScreenWidth > 767)
            {
                builder.OpenRegion(6);
                RenderWideTable(builder);
                builder.CloseRegion();
            }
            if (ScreenWidth <= 767)
            {
                builder.OpenRegion(7);
                RenderNarrowTable(builder);
                builder.CloseRegion();
            }
            builder.OpenRegion(8);
            RenderActions(builder);
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-row justify-content-between detailHeader");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "flex-fill");
            builder.AddContent(4, Params.MaterialColor);
            // When Params.Logos holds JSON, the first logo's LogoMaterial follows the material
            // color; an empty string or an empty list adds nothing.
            builder.AddContent(5, string.IsNullOrEmpty(Params.Logos) ? null : JsonSerializer.Deserialize<List<LineLogo>>(Params.Logos).FirstOrDefault()?.LogoMaterial);
            builder.CloseElement();

            // Without the dropdown flag the current color is a fixed chip; with it, each entry of
            // colors becomes a menu item whose click runs ChangeColor.
            if (!Params.ShowColorDropDown)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "flex-fill dropdown show add-to-cart-dropdown");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-inline-flex");
                RenderColorChip(builder, 10, CurrentProductColor, CurrentColor, "ms-1 me-3");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "flex-fill dropdown show add-to-cart-dropdown");
                builder.OpenElement(13, "a");
                builder.AddAttribute(14, "class", "dropdown-toggl8 stretched-link");
                builder.AddAttribute(15, "href", "#");
                builder.AddAttribute(16, "role", "button");
                builder.AddAttribute(17, "data-bs-toggle", "dropdown");
                builder.AddAttribute(18, "aria-expanded", "false");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "d-inline-flex");
                RenderColorChip(builder, 21, CurrentProductColor, CurrentColor, "ms-1 me-3");
                builder.AddMarkupContent(22, "<i class=\"bi bi-chevron-down\"></i>");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(23, "ul");
                builder.AddAttribute(24, "class", "dropdown-menu");
                foreach (var color in colors)
                {
                    builder.OpenElement(25, "li");
                    builder.OpenElement(26, "a");
                    builder.AddAttribute(27, "class", "dropdown-item");
                    // C# foreach gives each iteration its own color variable, so every menu item's
                    // callback switches to its own color.
                    builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeColor(color)));
                    builder.OpenElement(29, "div");
                    builder.AddAttribute(30, "class", "d-inline-flex");
                    RenderColorChip(builder, 31, color, color.ColorName, "ms-1");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "flex-fill");
            builder.AddContent(34, Params.Material.ToGender());
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "flex-fill");
            builder.AddContent(37, Params.Material.ToBrand());
            builder.CloseElement();

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "flex-fill");
            builder.AddContent(40, Params.MaterialDescription);
            builder.CloseElement();

            // Prices appear only for authenticated users; anonymous users see the header without
            // them.
            builder.OpenComponent<AuthorizeView>(41);
            builder.AddAttribute(42, "Authorized", (RenderFragment<AuthenticationState>)(context => RenderPrices));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Wrapped in its own region at the caller's sequence number, so the header can place the
        /// same chip markup at different positions.
        /// </summary>
        private void RenderColorChip(RenderTreeBuilder builder, int sequence, ProductColor color, string label, string labelClass)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "color-chip-container");
            builder.OpenComponent<ColorChipComponent>(2);
            builder.AddAttribute(3, "Color", color);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(4, "p");
            builder.AddAttribute(5, "class", labelClass);
            builder.AddContent(6, label);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderPrices(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "flex-fill");
            builder.AddMarkupContent(2, "<div>Per Unit:</div>");
            // While the parent reports a price load in progress, spinners replace both price
            // values.
            if (IsLoadingPrice)
            {
                builder.OpenComponent<LoadingSpinner>(3);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(4, "span");
                builder.AddAttribute(5, "class", "fw-bolder");
                builder.AddContent(6, _appState.CustomerAccountState.currency);
                // GetDisplayTotal runs only when an override exists, and it refreshes
                // cartDisplay.TotalUnits before the division; a zero total falls back to
                // cartDisplay.Price so the division never sees zero. Example: an override of 150
                // with 12 units shows 12.50.
                builder.AddContent(7, !TotalPriceOverride.HasValue || GetDisplayTotal() == 0
                    ? (object)cartDisplay.Price
                    : (TotalPriceOverride.Value / (decimal)cartDisplay.TotalUnits).ToString("N2"));
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "flex-fill");
            builder.AddMarkupContent(10, "<div>Item Total:</div>");
            if (IsLoadingPrice)
            {
                builder.OpenComponent<LoadingSpinner>(11);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(12, "span");
                builder.AddAttribute(13, "class", "fw-bolder");
                builder.AddContent(14, _appState.CustomerAccountState.currency);
                // Without an override the total comes from GetDisplayTotalCost, which is 0 for
                // Basics-style materials.
                builder.AddContent(15, !TotalPriceOverride.HasValue
                    ? (object)GetDisplayTotalCost()
                    : TotalPriceOverride.Value.ToString("N2"));
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Two blank columns cover the plant and date or label cells, then a Total column and one
        /// column per entry of Sizes; the wide table renders this above and below its body.
        /// </summary>
        private void RenderSizeHeader(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "thead");
            builder.OpenElement(1, "tr");
            builder.AddMarkupContent(2, "<th colspan=\"2\"></th>");
            builder.AddMarkupContent(3, "<th>Total</th>");
            foreach (var size in Sizes)
            {
                builder.OpenElement(4, "th");
                builder.AddContent(5, size);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The shown value comes from NewQtyTable. The is-invalid class marks a value above the
        /// plant's availability for that size summed over all dates, and the input is disabled when
        /// that sum is 0. Example: 5 on hand and 3 arriving later gives a limit of 8, so typing 9
        /// marks the box.
        /// </summary>
        private void RenderQuantityInput(RenderTreeBuilder builder, int sequence, string plant, string size)
        {
            builder.OpenRegion(sequence);
            int existingValue = GetExistingValue(plant, size);
            int available = GetPlantSizeTotalAvail(plant, size);
            string invalidClass = existingValue > available ? "is-invalid" : "";
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "class", "form-control form-control-sm " + invalidClass);
            builder.AddAttribute(2, "type", "text");
            builder.AddAttribute(3, "disabled", available == 0);
            builder.AddAttribute(4, "value", existingValue);
            // Every keystroke goes straight to UpdateQuantity, so NewQtyTable changes as the user
            // types.
            builder.AddAttribute(5, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => UpdateQuantity(plant, size, e)));
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderOrderRow(RenderTreeBuilder builder, string plant)
        {
            // The order row exists only for a cart with an id and an account allowed to order.
            if (!Params.CartId.HasValue || !_appState.CustomerAccountState.CanOrder)
            {
                return;
            }

            builder.OpenElement(0, "tr");
            builder.OpenElement(1, "td");
            builder.AddContent(2, plant.ToPlantName());
            builder.CloseElement();
            builder.AddMarkupContent(3, "<td>Order Qty</td>");
            builder.OpenElement(4, "td");
            // Sum of the quantities already entered for this plant across all sizes.
            builder.AddContent(5, TotalInputForPlant(plant));
            builder.CloseElement();
            // Input columns follow the keys of QtyTable, while the header columns follow Sizes.
            foreach (var qty in cartDisplay.QtyTable)
            {
                builder.OpenElement(6, "td");
                RenderQuantityInput(builder, 7, plant, qty.Key);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        private void RenderWideTable(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "class", "table table-bordered mb-0");
            builder.OpenElement(2, "colgroup");
            builder.AddMarkupContent(3, "<col><col><col>");
            foreach (var size in Sizes)
            {
                builder.AddMarkupContent(4, "<col>");
            }
            builder.CloseElement();

            RenderSizeHeader(builder, 5);

            // Plant groups come in the order GetOrderedPlantGroups gives, so Canadian accounts see
            // plant 0040 first.
            foreach (var plantGroup in GetOrderedPlantGroups())
            {
                // GroupBy keeps the order in which dates first appear in the availability data.
                var dateGroups = plantGroup.GroupBy(x => x.AvailableDate).ToList();
                // Writes the date groups to the console on every render of the wide table.
                LogObject(dateGroups, "Date Groups");
                // GroupBy never yields an empty group, so First always finds an item here.
                string plant = dateGroups.First().First().Plant;

                builder.OpenElement(6, "tbody");
                builder.OpenComponent<AuthorizeView>(7);
                // The order row sits inside AuthorizeView, so only authenticated users get inputs;
                // plant is captured per iteration.
                builder.AddAttribute(8, "Authorized", (RenderFragment<AuthenticationState>)(context => orderBuilder => RenderOrderRow(orderBuilder, plant)));
                builder.CloseComponent();

                for (int i = 0; i < dateGroups.Count; i++)
                {
                    var dateGroup = dateGroups[i];
                    var firstItem = dateGroup.First();
                    builder.OpenElement(9, "tr");
                    builder.OpenElement(10, "td");
                    builder.AddContent(11, firstItem.Plant.ToPlantName());
                    builder.CloseElement();
                    builder.OpenElement(12, "td");
                    // A date equal to today is labeled On-Hand instead of a date.
                    builder.AddContent(13, firstItem.AvailableDate.Date == DateTime.Today.Date ? "On-Hand" : firstItem.AvailableDate.ToShortDateString());
                    builder.CloseElement();
                    builder.OpenElement(14, "td");
                    // Totals are running: row i adds up date groups 0 through i, so with 5 on hand
                    // and 3 arriving later the second row shows 8.
                    builder.AddContent(15, dateGroups.Take(i + 1).Sum(x => x.Sum(z => z.AvailableQty)));
                    builder.CloseElement();
                    // One cell per item of the date group, in that group's item order, each
                    // showing the running sum for the item's size.
                    foreach (var rowItem in dateGroup)
                    {
                        builder.OpenElement(16, "td");
                        builder.AddContent(17, dateGroups.Take(i + 1).SelectMany(x => x.Where(a => a.Size == rowItem.Size)).Sum(x => x.AvailableQty));
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // The size header is repeated below the body so long tables keep their labels at the
            // bottom.
            RenderSizeHeader(builder, 18);

            // The footer shows the overall entered total and the entered total per size, under the
            // same conditions as the order rows.
            if (Params.CartId.HasValue && _appState.CustomerAccountState.CanOrder)
            {
                builder.OpenElement(19, "tfoot");
                builder.OpenElement(20, "tr");
                builder.AddMarkupContent(21, "<td colspan=\"2\">Order Total</td>");
                builder.OpenElement(22, "td");
                builder.AddContent(23, GetDisplayTotal());
                builder.CloseElement();
                foreach (var size in Sizes)
                {
                    builder.OpenElement(24, "td");
                    builder.AddContent(25, GetSizeTotal(size));
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Turns the layout sideways for small screens: per plant a header row of dates and one row
        /// per size. Quantities here are per single date, not running, and plants are sorted only
        /// by key, without the Canadian ordering.
        /// </summary>
        private void RenderNarrowTable(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "class", "table table-bordered");
            builder.AddMarkupContent(2, "<colgroup><col width=\"40\"><col width=\"40\"></colgroup>");
            foreach (var plantGroup in Availability.GroupBy(x => x.Plant).OrderBy(x => x.Key))
            {
                var dateGroups = plantGroup.GroupBy(x => x.AvailableDate).ToList();
                string plant = dateGroups.First().First().Plant;

                builder.OpenElement(3, "thead");
                builder.OpenElement(4, "tr");
                builder.OpenElement(5, "th");
                builder.AddContent(6, plant.ToPlantName());
                builder.CloseElement();
                builder.OpenComponent<AuthorizeView>(7);
                // The Order Qty header is added only for authenticated users, matching the input
                // cells below it.
                builder.AddAttribute(8, "Authorized", (RenderFragment<AuthenticationState>)(context => headerBuilder => headerBuilder.AddMarkupContent(0, "<th>Order Qty</th>")));
                builder.CloseComponent();
                foreach (var dateGroup in dateGroups)
                {
                    builder.OpenElement(9, "th");
                    builder.AddContent(10, dateGroup.First().AvailableDate.ToShortDateString());
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(11, "tbody");
                foreach (var size in Sizes)
                {
                    builder.OpenElement(12, "tr");
                    builder.OpenElement(13, "th");
                    builder.AddContent(14, size);
                    builder.CloseElement();
                    builder.OpenComponent<AuthorizeView>(15);
                    builder.AddAttribute(16, "Authorized", (RenderFragment<AuthenticationState>)(context => inputBuilder =>
                    {
                        inputBuilder.OpenElement(0, "td");
                        RenderQuantityInput(inputBuilder, 1, plant, size);
                        inputBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                    foreach (var dateGroup in dateGroups)
                    {
                        builder.OpenElement(17, "td");
                        // The cell is left empty when the date group has no item for this size.
                        builder.AddContent(18, dateGroup.FirstOrDefault(x => x.Size == size)?.AvailableQty);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Authenticated users get the save buttons, everyone else a Close button.
        /// </summary>
        private void RenderActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => RenderSaveButtons));
            builder.AddAttribute(2, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => RenderCloseButton));
            builder.CloseComponent();
        }

        private void RenderSaveButtons(RenderTreeBuilder builder)
        {
            // Nothing is rendered unless the caller asked for saving and the account can order.
            if (!Params.ShowSave || !_appState.CustomerAccountState.CanOrder)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-row justify-content-between m-2");
            builder.AddMarkupContent(2, "<div class=\"flex-grow-1\"></div>");
            builder.OpenElement(3, "div");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Cancel)));
            builder.AddAttribute(6, "class", "btn-cb-secondary");
            builder.AddContent(7, "Cancel");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SaveCartDisplay)));
            // Disabled while a save is in progress so repeated clicks don't start a second save.
            builder.AddAttribute(11, "disabled", isSaving);
            builder.AddAttribute(12, "class", "btn-cb-primary ms-2");
            builder.AddContent(13, "Add To Cart");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderCloseButton(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-row justify-content-between m-2");
            builder.AddMarkupContent(2, "<div class=\"flex-grow-1\"></div>");
            builder.OpenElement(3, "div");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Cancel)));
            builder.AddAttribute(6, "class", "btn-cb-secondary");
            builder.AddContent(7, "Close");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Writes the message and the object as indented JSON to the console.
        /// </summary>
        public void LogObject(object o, String message = "")
        {
            Console.WriteLine(message);
            Console.WriteLine(JsonSerializer.Serialize(o, new JsonSerializerOptions() { WriteIndented = true }));
        }

        /// <summary>
        /// For Basics-style strings the character at index 7 is replaced by "0", for example
        /// "ABCDEFG2XY" becomes "ABCDEFG0XY"; other strings are returned unchanged.
        /// GetDisplayCandidates matches stored displays against this value.
        /// </summary>
        private String MaterialColorToSeed(string materialColor)
        {
            if (materialColor.IsBasicsStyle())
            {
                return materialColor.Substring(0, 7) + "0" + materialColor[8..];
            }
            return materialColor;
        }

        /// <summary>
        /// The cart display loads first because LoadAvailability reads its logos and QtyTable and
        /// LoadCartDisplay sets isCanada; the blackout list loads before availability because
        /// GetOrderedAvailForPlant filters against it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadCartDisplay();
            var blackoutResponse = await _httpClient.GetAsync("blackoutItems.json");
            if (blackoutResponse.IsSuccessStatusCode)
            {
                var content = await blackoutResponse.Content.ReadAsStringAsync();
                blackoutItems = JsonSerializer.Deserialize<List<BlackoutItem>>(content) ?? new();
            }
            await LoadAvailability();
            await LoadColors();
            isLoaded = true;
            StateHasChanged();
        }

        private async Task LoadCartDisplay()
        {
            // Logged-in users may edit an existing display; anonymous users always start from a
            // new one built for this material color and logos.
            if (_appState.CustomerAccountState.AccountIsLoggedIn)
            {
                cartDisplay = await GetCartDisplayForLoggedInUser();
            }
            else
            {
                cartDisplay = await _appState.CartState.GetNewCartDisplay(Params.MaterialColor, Params.Logos);
            }
            // A new display (id 0) without logos takes the logos queued in
            // CartState.CartLogoAdditions.
            if ( cartDisplay.CartDisplayID == 0 && cartDisplay.Logos.Any() == false )
            {
                SetLogos(_appState.CartState.CartLogoAdditions);
            }
            isCanada = _appState.CustomerAccountState.GetCurrentCustomerAccount().Country == "CA";
            // The snapshot is taken after logos are set, so rolling back keeps those logos and any
            // quantity merge they caused.
            previousVersionOfCartDisplay = cartDisplay.DeepCopy();
        }

        /// <summary>
        /// With a CartDisplayID, a new CartDisplay is built from the stored one, or an empty one
        /// when none is found; otherwise a matching display is searched for.
        /// </summary>
        private async Task<CartDisplay> GetCartDisplayForLoggedInUser()
        {
            if (Params.CartDisplayID.HasValue)
            {
                var currentVersion = _appState.CartState.GetCartDisplay(Params.CartDisplayID.Value);

                return currentVersion is null ? new CartDisplay() : new CartDisplay(currentVersion);
            }

            return await GetUpdatedCartDisplay();
        }

        /// <summary>
        /// Returns the first matching entry from CartState.CartDisplays itself rather than building
        /// a new CartDisplay, or a new display from CartState when nothing matches.
        /// </summary>
        private async Task<CartDisplay> GetUpdatedCartDisplay()
        {
            List<CartDisplay> displayCandidates = GetDisplayCandidates();

            if (displayCandidates.Count() == 0)
            {
                return await _appState.CartState.GetNewCartDisplay(Params.MaterialColor, Params.Logos);
            }

            return displayCandidates.First();
        }

        /// <summary>
        /// Matches stored displays on Material + Color against the seed; with logos the logo JSON
        /// must match exactly, and without logos only displays with no logos qualify.
        /// </summary>
        private List<CartDisplay> GetDisplayCandidates()
        {
            string seedMaterial = MaterialColorToSeed(Params.MaterialColor);
            var displayCandidates = _appState.CartState.CartDisplays.Where(x => x.Material + x.Color == seedMaterial).ToList();

            if (Params.Logos.Length > 0)
            {
                displayCandidates = FilterCandidatesByLogos(displayCandidates);
            }
            else
            {
                displayCandidates = displayCandidates.Where(x => x.Logos.Count == 0).ToList();
            }
            return displayCandidates;
        }

        /// <summary>
        /// Each candidate's logos are projected to LineLogo with six fields and serialized, and the
        /// string must equal Params.Logos, so a match needs the same logos in the same order and
        /// the same serialized form.
        /// </summary>
        private List<CartDisplay> FilterCandidatesByLogos(List<CartDisplay> displayCandidates)
        {
            return displayCandidates
                .Select(x => new { cDisplay = x, logokey = JsonSerializer.Serialize(x.Logos.Select(z => new LineLogo() { CartID = z.CartID, MaterialColor = z.MaterialColor, LogoMaterial = z.LogoMaterial, LogoField1 = z.LogoField1, LogoField2 = z.LogoField2, Notes = z.Notes })) })
                .Where(x => x.logokey == Params.Logos)
                .Select(x => x.cDisplay).ToList();
        }

        private async Task LoadAvailability()
        {
            // Logos or logo development forms restrict availability to plant 0010.
            bool hasLogos = (cartDisplay?.Logos?.Any() ?? false) || (cartDisplay?.LogoDevelopmentForms?.Any() ?? false);

            Availability.Clear();
            Availability.AddRange(await GetOrderedAvailForPlant(Params.MaterialColor, "0010"));

            if (!hasLogos)
            {
                // Plant 0020 is queried only without logos, and plant 0040 only for Canadian
                // accounts.
                Availability.AddRange(await GetOrderedAvailForPlant(Params.MaterialColor, "0020"));

                if (isCanada)
                {
                    Availability.AddRange(await GetOrderedAvailForPlant(Params.MaterialColor, "0040"));
                }
            }

            // Sizes are read from the first plant's first date group; when no availability came
            // back at all, Sizes is empty.
            Sizes = Availability?.GroupBy(x => x?.Plant).FirstOrDefault()?
                  .GroupBy(x => x?.AvailableDate).FirstOrDefault()?
                  .Select(x => x?.Size)?.ToList() ?? new List<string>();

            // Remove sizes not on the cart qty table
            var validCartSizes = cartDisplay.QtyTable.Keys.ToList();
            // Intersect keeps the order of Sizes; an empty QtyTable keeps every size.
            if (validCartSizes.Count > 0)
            {
                Sizes = Sizes.Intersect(validCartSizes).ToList();
            }

            // Remove availability entries with sizes that aren't valid
            Availability = Availability.Where(x => Sizes.Contains(x.Size)).ToList();
            // Colors are reloaded here so a color change also refreshes the dropdown.
            await LoadColors();
            // Set current product color object
            CurrentProductColor = colors.FirstOrDefault(x => x.ColorKey == Params.ColorCode);
            // When no color matches Params.ColorCode, CurrentProductColor is null and the label is
            // empty.
            CurrentColor = CurrentProductColor?.ColorName ?? "";
            // Setting isLoaded and rerendering here lets ChangeColor show the new availability.
            isLoaded = true;
            StateHasChanged();
        }

        /// <summary>
        /// Builds the base product as the first seven characters of Material plus "1" for Basics
        /// style, or else the first eight characters of MaterialColor, and requests its colors for
        /// the plants in use.
        /// </summary>
        private async Task LoadColors()
        {
            colors = new List<ProductColor>();
            var baseProduct = (Params.Material.IsBasicsStyle()) ?
                    Params.Material[0..7] + "1"
                    : Params.MaterialColor[0..8];
            // Add in logos to API
            var logoMaterial = string.Empty;
            // A logo material is sent only when the logo JSON contains FanShop, taken from the
            // first logo.
            if (Params.Logos.Length > 0 && Params.Logos.Contains("FanShop"))
            {
                logoMaterial = JsonSerializer.Deserialize<List<LineLogo>>(Params.Logos)
                    .FirstOrDefault().LogoMaterial;
            }

            // Plant codes are sent joined together as four-character codes, with 0040 added for
            // Canadian accounts.
            var plantsToQuery = isCanada ? "001000200040" : "00100020";

            var colorResponse = await _httpClient.GetAsync($"/apis/product/ProductColors/{baseProduct}?Logo={logoMaterial}&Plants={plantsToQuery}");
            if (colorResponse.IsSuccessStatusCode)
            {
                colors = await colorResponse.Content.ReadFromJsonAsync<List<ProductColor>>();
            }
        }
        /// <summary>
        /// The width is measured and the resize handler attached once; no rerender is requested
        /// here, so the measured width takes effect on the next render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                ScreenWidth = await resizeService.GetInnerWidth();
                resizeService.OnResize += BrowserResized;
            }
        }
        /// <summary>
        /// Example: the entry "X_M_0010_4" contains "0010_", and splitting it on "_0010_" leaves
        /// "4"; the quantities of all sizes for the plant are summed.
        /// </summary>
        private int TotalInputForPlant(String plant)
        {
            string PlantSplitIndex = "_" + plant + "_";

            int total = 0;
            var quantities = cartDisplay.NewQtyTable.Where(x => x.Contains(plant + "_")).ToList();

            if (quantities.Count > 0)
            {
                total = quantities.Select(x => Int32.Parse(x.Split(PlantSplitIndex)[1])).Sum(x => x);
            }

            return total;
        }
        /// <summary>
        /// With key "_M_0010_" the first entry containing it is used and the text after the key is
        /// the quantity; a missing entry or unparsable text gives 0.
        /// </summary>
        private int GetExistingValue(string plant, string size)
        {
            string key = $"_{size}_{plant}_";
            string existingValue = cartDisplay.NewQtyTable.FirstOrDefault(x => x.Contains(key));
            if (string.IsNullOrEmpty(existingValue))
            {
                return 0;
            }

            if (!Int32.TryParse(existingValue.Split(key)[1], out int value))
            {
                return 0;
            }
            return value;
        }
        private void UpdateQuantity(string plant, string size, ChangeEventArgs e)
        {
            // Non-numeric input counts as 0, which removes the entry below.
            if (!Int32.TryParse(e.Value.ToString(), out int newVal))
            {
                newVal = 0;
            }

            // Adjust material string if product is in the Basics style
            var material = cartDisplay.Material.IsBasicsStyle() ?
                cartDisplay.Material[0..7] + BasicsLookup[size] + cartDisplay.Material[8..]
                : cartDisplay.Material;
            // For Basics style the character at index 7 of the material comes from BasicsLookup,
            // so size XXXL puts "2" there.
            string key = $"{material}{cartDisplay.Color}_{size}_{plant}";
            string newEntry = $"{key}_{newVal}";

            // Any previous entry for the same material, color, size and plant is dropped before
            // the new one is added, keeping one entry per key.
            var existing = cartDisplay.NewQtyTable.FirstOrDefault(x => x.StartsWith(key));
            if (existing != null)
            {
                cartDisplay.NewQtyTable.Remove(existing);
            }

            // QtyTable is updated only for sizes it already holds; unknown sizes are not added.
            if (cartDisplay.QtyTable.ContainsKey(size))
            {
                cartDisplay.QtyTable[size] = newVal;
            }

            // A zero is not stored, so clearing a box removes its entry from NewQtyTable.
            if (newVal > 0)
            {
                cartDisplay.NewQtyTable.Add(newEntry);
            }

            if (HandleQuantityChange is not null)
            {
                var total = GetDisplayTotal();
                HandleQuantityChange(total);
            }
        }
        /// <summary>
        /// Sums the plant's availability for one size over every date and converts it to int.
        /// </summary>
        private int GetPlantSizeTotalAvail(String Plant, string Size)
        {
            return (int)Availability.Where(x => x.Plant == Plant && x.Size == Size).Sum(x => x.AvailableQty);
        }
        /// <summary>
        /// With key "_M_" every entry for size M is matched across all plants; the quantity is the
        /// text after the last underscore.
        /// </summary>
        private int GetSizeTotal(String Size)
        {
            string key = "_" + Size + "_";
            var sizeColumn = cartDisplay.NewQtyTable.Where(x => x.Contains(key));
            if (sizeColumn.Count() == 0)
            {
                return 0;
            }

            return sizeColumn.Select(x => Int32.Parse(x.Substring(x.LastIndexOf("_") + 1))).Sum();
        }

        /// <summary>
        /// Basics-style materials are not priced here and give a cost of 0.
        /// </summary>
        private decimal GetDisplayTotalCost()
        {
            decimal total = 0;
            var quantity = GetDisplayTotal();
            if (!cartDisplay.Material.IsBasicsStyle())
            {
                total = quantity * cartDisplay.Price;
            }

            return total;
        }
        /// <summary>
        /// Sums the quantity after the last underscore of every entry and stores it in
        /// cartDisplay.TotalUnits; the per-unit price and analytics depend on this side effect.
        /// </summary>
        private int GetDisplayTotal()
        {
            var displayTotal = cartDisplay.NewQtyTable.Select(d =>
            {
                return Int32.Parse(d.Substring(d.LastIndexOf("_") + 1));
            }).Sum();
            cartDisplay.TotalUnits = displayTotal;

            return displayTotal;
        }

        private async Task<List<OrderedAvailItem>> GetOrderedAvailForPlant(string MaterialColor, String Plant)
        {
            List<OrderedAvailItem> avail = new List<OrderedAvailItem>();

            // A blackout item matches on the full material color or its first eight characters, on
            // the plant and on the current account's sales org.
            if (!blackoutItems.Any(x =>
                    (x.Material == MaterialColor || x.Material == MaterialColor[..8])
                    && x.Plant == Plant
                    && x.SalesOrg == _appState.CustomerAccountState.GetCurrentCustomerAccount().SalesOrg
                    && (x.ActivateDate == null || x.DeactivateDate == null //if activate or deactivate dates are not set, it endures forever
                        || (x.ActivateDate < DateTime.Now && x.DeactivateDate > DateTime.Now)))) //are we inside the blackout window?
            {
                // Availability is requested only when no blackout item applies; a blackout, a
                // failed request or a null body each give an empty list.
                var materialAvailabilityResponse = await _httpClient.GetAsync("/api/Availability/" + MaterialColor + "/" + Plant);
                if (materialAvailabilityResponse.IsSuccessStatusCode)
                {

                    var materialAvailability = await materialAvailabilityResponse.Content.ReadFromJsonAsync<List<OrderedAvailItem>>();
                    avail = materialAvailability ?? new List<OrderedAvailItem>();
                }
            }

            return avail;
        }
        /// <summary>
        /// Splits the additions by type into account logos, new logo development forms and
        /// existing-link forms. When any logo is present, quantities at plants 0020 or 0040 are
        /// merged into 0010, matching LoadAvailability, which queries only 0010 for logo orders.
        /// </summary>
        public void SetLogos(IEnumerable<LogoAddition> logos)
        {
            cartDisplay.Logos = logos
                .Where(x => x.AdditionType == LogoAdditionType.AccountLogo)
                .Select(x => x.AccountBoundLogo)
                .ToList();

            cartDisplay.LogoDevelopmentForms = logos
                .Where(x => x.AdditionType == LogoAdditionType.NewLogoDevelopment)
                .Select(x => x.NewLogoDevelopment)
                .ToList();

            cartDisplay.LogoLinkForms = logos
                .Where(x => x.AdditionType == LogoAdditionType.LogoDevelopment_ExistingLink)
                .Select(x => x.LogoLinkForm)
                .ToList();

            if (cartDisplay.Logos.Any()
                || cartDisplay.LogoDevelopmentForms.Any()
                || cartDisplay.LogoLinkForms.Any()
            )
            {
                if (cartDisplay.NewQtyTable.Any(x => x.Contains("_0020_") || x.Contains("_0040_")))
                {
                    MergeToSeattle();
                }
            }
        }
        /// <summary>
        /// For each size in QtyTable, the entered quantities across all plants are combined into a
        /// single plant-0010 entry capped by 0010's availability; a warning toast names the
        /// shortfall.
        /// </summary>
        public bool MergeToSeattle()
        {
            var isValid = true;

            foreach (var (key, qty) in cartDisplay.QtyTable)
            {
                var mergeCandidates = cartDisplay.NewQtyTable.Where(x => x.Contains("_" + key + "_")).ToList();
                if (mergeCandidates?.Count == 0) { continue; }
                // Index 3 of the split entry is the quantity.
                var total = mergeCandidates.Select(x => Int32.Parse(x.Split('_')[3])).Sum();
                var maxAvail = GetPlantSizeTotalAvail("0010", key);

                // All matching entries, including an existing 0010 entry, are removed before the
                // combined one is added.
                cartDisplay.NewQtyTable.RemoveAll(z => mergeCandidates.Contains(z));

                if (total > maxAvail)
                {
                    // With no 0010 availability the size's quantity is dropped entirely. Example:
                    // 4 at 0010 and 6 at 0020 against 7 available gives a warning and a single
                    // entry "X_M_0010_7".
                    if (maxAvail == 0)
                    {
                        toastService.ShowWarning($"Unable to merge {total} {key} items into the Seattle warehouse. ");
                        continue;
                    }
                    else
                    {
                        toastService.ShowWarning($"Unable to merge all {total} {key} items into the Seattle warehouse. Adding the maximum available: {maxAvail}.");
                        total = maxAvail;
                    }
                }

                var elem = mergeCandidates.First().Split('_');
                // The new key keeps the material color and size from the first candidate and
                // replaces the plant with 0010.
                var newKey = elem[0] + "_" + elem[1] + "_" + "0010";
                var newEntry = $"{newKey}_{total}";
                cartDisplay.NewQtyTable.Add(newEntry);
            }

            StateHasChanged();
            return isValid;
        }

        /// <summary>
        /// Validates entered quantities, prefixes logo notes, saves through CartState, closes the
        /// modal and reports the add to analytics; returns false without saving when any quantity
        /// exceeds availability.
        /// </summary>
        public async Task<bool> SaveCartDisplay()
        {
            var isValid = true;
            isSaving = true;
            cartDisplay.NewQtyTable.ForEach(x =>
            {
                var split = x.Split('_');
                // Indexes 1, 2 and 3 of the split entry are size, plant and quantity; an
                // unparsable quantity reads as 0 and is skipped.
                Int32.TryParse(split[3], out int enteredValue);
                if (enteredValue > 0)
                {
                    var plantKey = split[2];
                    var sizeKey = split[1];
                    var maxAvail = GetPlantSizeTotalAvail(plantKey, sizeKey);
                    if (enteredValue > maxAvail)
                    {
                        isValid = false;
                    }
                }

            });

            var logoValidator = new LineLogoValidator();
            cartDisplay.Logos.ForEach(logo =>
            {
                logoValidator.Validate(logo);

                // Notes not already starting with Material + Color get it prefixed, so "front"
                // becomes "X: front" for material color X; null or empty notes are left alone.
                if (logo.Notes?.Length > 0 && logo.Notes?.IndexOf(cartDisplay.Material + cartDisplay.Color) != 0)
                {
                    logo.Notes = cartDisplay.Material + cartDisplay.Color + ": " + logo.Notes;
                }
            });

            // On failure the error toast shows, the button is enabled again and nothing is saved.
            if (!isValid)
            {
                toastService.ShowError("One or more ordered quantities is greater than available stock. Please correct highlighted totals.");
                isSaving = false;
                return isValid;
            }

            await _appState.CartState.SaveCartDisplay(cartDisplay, true);
            // The snapshot is retaken so the rollback in DisposeAsync or Cancel keeps the saved
            // quantities.
            previousVersionOfCartDisplay = cartDisplay.DeepCopy();
            if (blazoredModal is not null)
            {
                // Closes the modal only when the component is hosted in one.
                await blazoredModal.CloseAsync(ModalResult.Ok());
            }
            OnClose?.Invoke(cartDisplay.Material + cartDisplay.Color);
            isSaving = false;


            if (isValid)
            {
                // The event carries the total units and the cost from GetDisplayTotalCost.
                this._analytics.TrackAddToCartEvent(new AnalyticsItem
                {
                    StyleNumber = cartDisplay.Material,
                    MaterialNumber = cartDisplay.Material + cartDisplay.Color,
                    MaterialDescription = cartDisplay.MaterialDescription,
                    Quantity = GetDisplayTotal(),
                    Price = GetDisplayTotalCost()
                }, GetDisplayTotalCost());
            }

            return isValid;
        }

        /// <summary>
        /// Closes the modal, notifies the caller, then rolls unsaved quantity edits back.
        /// </summary>
        private async Task Cancel()
        {
            if (blazoredModal is not null)
            {
                await blazoredModal.CancelAsync();
            }
            OnClose?.Invoke(cartDisplay.Material + cartDisplay.Color);
            RestoreCartPreviousState();
        }
        public void RestoreCartPreviousState()
        {
            // Runs only when NewQtyTable differs element by element from the snapshot; both tables
            // are rebuilt as copies so later edits don't change the snapshot.
            if (previousVersionOfCartDisplay is not null && !cartDisplay.NewQtyTable.SequenceEqual(previousVersionOfCartDisplay.NewQtyTable))
            {
                cartDisplay.NewQtyTable.Clear();
                cartDisplay.NewQtyTable = previousVersionOfCartDisplay.NewQtyTable.ToList();
                cartDisplay.QtyTable.Clear();
                cartDisplay.QtyTable = previousVersionOfCartDisplay.QtyTable.ToDictionary((x) => x.Key, (x) => x.Value);
                // Called to refresh cartDisplay.TotalUnits after the rollback.
                GetDisplayTotal();
            }
        }

        /// <summary>
        /// Remeasures on every resize and rerenders, so crossing 767 pixels switches tables.
        /// </summary>
        private async Task BrowserResized()
        {
            ScreenWidth = await resizeService.GetInnerWidth();
            StateHasChanged();
        }

        /// <summary>
        /// Rolls unsaved edits back, so closing without saving leaves the cart display as it was
        /// loaded.
        /// </summary>
        async ValueTask IAsyncDisposable.DisposeAsync()
        {
            RestoreCartPreviousState();
            resizeService.OnResize -= BrowserResized;
        }

        /// <summary>
        /// Order matters: edits for the old color are rolled back first, and Params.Logos is
        /// rewritten while Params.MaterialColor still holds the old value, then the display and
        /// availability are reloaded for the new color.
        /// </summary>
        public async Task ChangeColor(ProductColor productColor)
        {
            RestoreCartPreviousState();
            Params.Logos = Params.Logos.Replace(Params.MaterialColor, Params.Material + productColor.ColorKey);
            CurrentProductColor = productColor;
            CurrentColor = productColor.ColorName;
            Params.MaterialColor = Params.Material + productColor.ColorKey;
            await LoadCartDisplay();
            await LoadAvailability();
            StateHasChanged();
        }

        /// <summary>
        /// Digit written at index 7 of a Basics-style material in UpdateQuantity, chosen by size.
        /// </summary>
        private readonly Dictionary<String, String> BasicsLookup = new()
        {
            { "S", "1" },
            { "M", "1" },
            { "L", "1" },
            { "XL", "1" },
            { "XXL", "1" },
            { "XXXL", "2" },
            { "4XL", "2" },
            { "5XL", "3" },
            { "6XL", "3" },
            { "7XL", "3" }
        };

        /// <summary>
        /// Zero until OnAfterRenderAsync measures the browser width.
        /// </summary>
        public int ScreenWidth;
        /// <summary>
        /// True from the start of SaveCartDisplay until it returns; disables the Add To Cart
        /// button.
        /// </summary>
        private bool isSaving = false;
        /// <summary>
        /// False until availability and colors have loaded; BuildRenderTree shows a spinner until
        /// then.
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// Canadian accounts get plant 0040 first and the other plants by key; all others get
        /// plants by key.
        /// </summary>
        private IEnumerable<IGrouping<string, OrderedAvailItem>> GetOrderedPlantGroups()
        {
            if (isCanada)
            {
                // This is coming from our CA hub instead of the corp. SAP hub
                return Availability
                    .GroupBy(x => x.Plant)
                    .OrderBy(x => x.Key == "0040" ? 0 : 1)
                    .ThenBy(x => x.Key);
            }

            return Availability
                .GroupBy(x => x.Plant)
                .OrderBy(x => x.Key);
        }
    }
}
