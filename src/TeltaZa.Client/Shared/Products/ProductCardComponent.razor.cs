/*
 * Renders one product family as a card in a product listing, building the markup directly through
 * a RenderTreeBuilder. Initialization picks which product variant to show, trims the family's
 * color list to colors that have a matching product, derives the sale and fan-shop flags, and
 * subscribes to cart-state changes so the in-cart badge stays current until Dispose unsubscribes.
 * The color chip click and hover handlers change selectedColor, hoverColor and selectedResult, and
 * the render method reads these to choose the image, link, price and color label. Buttons open an
 * add-to-cart modal, a logo page in a new window, or an idea-board child component whose close
 * callback sets addedToIB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Products;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Blazored.Modal;
using Blazored.Modal.Services;
using TeltaZa.Client.Shared.Cart;
using TeltaZa.Client.Shared.General;
using TeltaZa.Client.Models;
using TeltaZa.Client.Code;
using TeltaZa.Shared;

namespace TeltaZa.Client.Shared.Products
{
    public class ProductCardComponent: ComponentBase, IDisposable
    {
        /// <summary>
        /// Added as a bare attribute on each element and also written literally inside the static
        /// markup strings below; both spellings must stay identical for the scoped style rules to
        /// match.
        /// </summary>
        private const string CssScope = "b-6pr9g257p2";

        //changing the number of color chips shown effects styling, not just the numbers
        int colorChipsPerRow = 10;
        /// <summary>
        /// With these values the card shows at most 10 * 2 = 20 chips before collapsing the rest
        /// behind a "+ N" button.
        /// </summary>
        int colorChipRows = 2;

        [Inject]
        private Analytics analytics { get; set; }
        [Inject]
        private AuthenticationStateProvider authState { get; set; }
        /// <summary>
        /// Supplied by an ancestor cascading value; AddToCart calls Show on it, so the card needs a
        /// modal provider above it.
        /// </summary>
        [CascadingParameter]
        public IModalService Modal { get; set; }
        [Inject]
        private AppState _appState { get; set; }
        [Inject]
        private IJSRuntime js { get; set; }
        [Inject]
        private NavigationManager nav { get; set; }
        [Inject]
        private HttpClient httpClient { get; set; }

        /// <summary>
        /// Required: productItems and colors read through it, so a null family fails in
        /// OnInitializedAsync.
        /// </summary>
        [Parameter]
        public ProductSearchResultFamily productFamily { get; set; }
        [Parameter]
        public System.Collections.Generic.Dictionary<string, string> userInfo { get; set; }
        [Parameter]
        public string AnalyticsListId { get; set; }
        [Parameter]
        public string AnalyticsListName { get; set; }
        [Parameter]
        public int? AnalyticsListIndex { get; set; }

        /// <summary>
        /// Taken from the current customer account's AccountID, or 0 when none is set, and passed
        /// to the idea-board component.
        /// </summary>
        private int account;
        /// <summary>
        /// Total quantity of this family in the cart, as computed by GetCartProductCount; the cart
        /// badge is drawn only while it is nonzero.
        /// </summary>
        private int productCountInCart;

        /// <summary>
        /// These return the parameter's own lists, so colors.RemoveAll in this class changes the
        /// family object the parent passed in.
        /// </summary>
        public List<ProductDecorationBase> productItems { get => productFamily.Products; }
        public List<ProductColor> colors { get => productFamily.Colors; }

        /// <summary>
        /// Both set once in OnInitializedAsync from HasSalePrice on the family's products; they
        /// drive the fallback sale price and the "Select Colors On Sale" label.
        /// </summary>
        private bool allColorsOnSale;
        private bool someColorsOnSale;
        private bool showAllColors;

        /// <summary>
        /// True when any product carries a LogoTeam; it adds the fan-shop body class and hides the
        /// Add a Logo button.
        /// </summary>
        private bool isFanshop;

        /// <summary>
        /// While true the render method mounts AddToIdeaBoardComponent; the idea-board button sets
        /// it and OnAddToIBClose clears it.
        /// </summary>
        private bool addingToIB;
        /// <summary>
        /// Once true it stays true and keeps the added style on the idea-board button.
        /// </summary>
        private bool addedToIB;

        private decimal originalPrice;
        private decimal displayPrice;

        /// <summary>
        /// selectedColor holds the clicked chip across hovers, hoverColor holds the chip under the
        /// pointer and wins over selectedColor, and selectedResult is the variant currently drawn;
        /// when selectedResult is null nothing renders.
        /// </summary>
        public ProductColor selectedColor;
        public ProductColor hoverColor;
        public ProductDecorationBase? selectedResult;

        /// <summary>
        /// With a chosen color the link uses the variant's full material number, otherwise its
        /// style number; the logo number is appended in both cases.
        /// </summary>
        public string ProductDetailsURL => selectedColor != null ? "/product/" + selectedResult.MaterialNumber + "/" + selectedResult.LogoNumber : "/product/" + selectedResult.StyleNumber + "/" + selectedResult.LogoNumber;

        /// <summary>
        /// A null LogoTeam concatenates as empty, so a plain product's name starts with a single
        /// space.
        /// </summary>
        public string productName => selectedResult?.LogoTeam + " " + selectedResult?.MaterialDescription;

        public string selectedImageUrl
        {
            get
            {
                // Any variant without an Image gets the placeholder, even when it has a logo
                // number.
                if (string.IsNullOrEmpty(selectedResult.Image))
                    return "/images/coming_soon.png";

                string path = string.Empty;

                // Variants with a logo build their image path from MannImage for that logo; others
                // use the Image value directly.
                if (!string.IsNullOrEmpty(selectedResult?.LogoNumber))
                {
                    path = selectedResult.MannImage.GetFSImage(selectedResult.LogoNumber);
                }
                else
                {
                    path = selectedResult?.Image;
                }

                // The query string asks the image service for a 250-pixel-wide PNG with
                // transparency.
                return "https://s7d4.scene7.com/is/image/TorteNia/" + path + "?layer=comp&wid=250&fmt=png-alpha&qlt=100,0&op_sharpen=1&resMode=norm&op_usm=0.5,1.0,0.0,0";
            }
        }

        /// <summary>
        /// Sequence numbers are fixed literals per position so the renderer can diff consistently;
        /// code inside conditional blocks keeps its own numbers whether or not the block runs.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // For an empty family SetProductToDisplay never sets a variant, so the card renders
            // nothing.
            if (selectedResult == null)
                return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "product-card");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "img-section");
            builder.AddAttribute(5, CssScope);

            if (selectedResult.IsNew)
            {
                builder.AddMarkupContent(6, "<div class=\"img-textbox img-new-textbox\" b-6pr9g257p2>New</div>");
            }

            if (productCountInCart != 0)
            {
                // Counts of 1000 or more are shown in whole thousands by integer division, so 2500
                // becomes "2k".
                string cartCountText = productCountInCart >= 1000 ? $"{productCountInCart / 1000}k" : productCountInCart.ToString();

                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "img-cart");
                builder.AddAttribute(9, CssScope);
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "cart-icon");
                builder.AddAttribute(12, CssScope);
                builder.AddMarkupContent(13, "<svg class=\"shopping-cart\" xmlns=\" http: //www.w3.org/2000/svg\" width=\"25\" height=\"25\" viewBox=\"0 0 25 25\" fill=\"none\" b-6pr9g257p2><path d=\"M4 2H20L17 11H4C3.73478 11 3.48043 11.1054 3.29289 11.2929C3.10536 11.4804 3 11.7348 3 12C3 12.2652 3.10536 12.5196 3.29289 12.7071C3.48043 12.8946 3.73478 13 4 13H17V15H4C3.20435 15 2.44129 14.6839 1.87868 14.1213C1.31607 13.5587 1 12.7956 1 12C1 11.2044 1.31607 10.4413 1.87868 9.87868C2.44129 9.31607 3.20435 9 4 9H4.33L3 5L2 2H0V0H3C3.26522 0 3.51957 0.105357 3.70711 0.292893C3.89464 0.48043 4 0.734784 4 1V2ZM5 20C4.46957 20 3.96086 19.7893 3.58579 19.4142C3.21071 19.0391 3 18.5304 3 18C3 17.4696 3.21071 16.9609 3.58579 16.5858C3.96086 16.2107 4.46957 16 5 16C5.53043 16 6.03914 16.2107 6.41421 16.5858C6.78929 16.9609 7 17.4696 7 18C7 18.5304 6.78929 19.0391 6.41421 19.4142C6.03914 19.7893 5.53043 20 5 20ZM15 20C14.4696 20 13.9609 19.7893 13.5858 19.4142C13.2107 19.0391 13 18.5304 13 18C13 17.4696 13.2107 16.9609 13.5858 16.5858C13.9609 16.2107 14.4696 16 15 16C15.5304 16 16.0391 16.2107 16.4142 16.5858C16.7893 16.9609 17 17.4696 17 18C17 18.5304 16.7893 19.0391 16.4142 19.4142C16.0391 19.7893 15.5304 20 15 20Z\" fill=\"#002B49\" b-6pr9g257p2></path></svg>");
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "item-count");
                builder.AddAttribute(16, CssScope);
                builder.OpenElement(17, "span");
                builder.AddAttribute(18, CssScope);
                builder.AddContent(19, cartCountText);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The onclick handler only records the analytics event; the href still performs the
            // navigation.
            builder.OpenElement(20, "a");
            builder.AddAttribute(21, "class", "img-link");
            builder.AddAttribute(22, "href", ProductDetailsURL);
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TrackSelect));
            builder.AddAttribute(24, CssScope);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "img-container");
            builder.AddAttribute(27, CssScope);
            builder.OpenElement(28, "img");
            builder.AddAttribute(29, "class", "img");
            builder.AddAttribute(30, "loading", "lazy");
            builder.AddAttribute(31, "src", selectedImageUrl);
            builder.AddAttribute(32, CssScope);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "product-card-body " + (isFanshop ? "fanshop-card-body" : ""));
            builder.AddAttribute(36, CssScope);

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "product-name-container");
            builder.AddAttribute(39, CssScope);
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "product-name");
            builder.AddAttribute(42, CssScope);
            builder.OpenElement(43, "a");
            builder.AddAttribute(44, "href", ProductDetailsURL);
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TrackSelect));
            builder.AddAttribute(46, CssScope);
            builder.AddContent(47, productName);
            builder.CloseElement();
            builder.CloseElement();

            // The idea-board button exists only for authenticated users; clicking it sets
            // addingToIB, and the re-render after the event mounts the idea-board component at the
            // end of the card.
            builder.OpenComponent<AuthorizeView>(49);
            builder.AddAttribute(50, "Authorized", (RenderFragment<AuthenticationState>)(context => ideaBoardBuilder =>
            {
                ideaBoardBuilder.OpenElement(51, "div");
                ideaBoardBuilder.AddAttribute(52, "class", "ib-btn " + (addedToIB ? "ib-btn-added" : ""));
                ideaBoardBuilder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { addingToIB = true; }));
                ideaBoardBuilder.AddAttribute(54, "aria-label", "Add to an Idea Board");
                ideaBoardBuilder.AddAttribute(55, CssScope);
                ideaBoardBuilder.OpenComponent<Tooltip>(56);
                ideaBoardBuilder.AddAttribute(57, "Text", "Add to an Idea Board");
                ideaBoardBuilder.AddAttribute(58, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.AddMarkupContent(59, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"22\" height=\"22\" viewBox=\"0 0 22 22\" fill=\"none\" b-6pr9g257p2><circle cx=\"11\" cy=\"11\" r=\"11\" fill=\"#002B49\" b-6pr9g257p2></circle><path d=\"M 5 11 H 17\" stroke=\"white\" stroke-width=\"1.82107\" stroke-linecap=\"round\" b-6pr9g257p2></path><path d=\"M 11 17 L 11 5\" stroke=\"white\" stroke-width=\"1.82107\" stroke-linecap=\"round\" b-6pr9g257p2></path></svg>");
                }));
                ideaBoardBuilder.CloseComponent();
                ideaBoardBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "product-identifier");
            builder.AddAttribute(63, CssScope);
            // Style and logo numbers are joined with no separator.
            builder.AddContent(64, selectedResult.StyleNumber + selectedResult.LogoNumber);
            builder.CloseElement();

            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "product-latest-order-date");
            builder.AddAttribute(68, CssScope);
            // The container is always emitted so the layout keeps its row; the text appears only
            // when the family has a latest order date.
            if (productFamily.LatestOrderDate.HasValue)
            {
                builder.AddContent(69, "Ordered On " + productFamily.LatestOrderDate.Value.ToString("MM-dd-yyyy"));
            }
            builder.CloseElement();

            // When pricing is hidden behind login, or both prices are zero, the variant's
            // PriceText is shown in place of an amount.
            if (selectedResult.PriceText == "Login for pricing" || (selectedResult.Price == 0 && selectedResult.OriginalPrice == 0))
            {
                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "product-price");
                builder.AddAttribute(72, CssScope);
                builder.OpenElement(73, "span");
                builder.AddAttribute(74, CssScope);
                builder.AddContent(75, selectedResult.PriceText);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // A null result means there is no sale to show for the current hover, selection
                // and sale flags, so a single price is drawn.
                decimal? discountPrice = DiscountPrice(productItems, selectedColor, hoverColor, allColorsOnSale);

                if (!discountPrice.HasValue)
                {
                    builder.OpenElement(76, "div");
                    builder.AddAttribute(77, "class", "product-price");
                    builder.AddAttribute(78, CssScope);
                    builder.OpenElement(79, "span");
                    builder.AddAttribute(80, CssScope);
                    // The "USD " prefix is removed from the account currency text and the rest is
                    // put in front of the amount; this branch does not apply the F2 format used in
                    // the sale branch.
                    builder.AddContent(81, $"{_appState.CustomerAccountState.currency.Replace("USD ", "")}{Price(productItems, selectedColor, hoverColor)}");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    // The sale branch shows the discounted amount followed by the regular amount
                    // from Price, both with two decimals.
                    string currencySymbol = _appState.CustomerAccountState.currency.Replace("USD ", "");

                    builder.OpenElement(82, "div");
                    builder.AddAttribute(83, "class", "product-price");
                    builder.AddAttribute(84, CssScope);
                    builder.OpenElement(85, "span");
                    builder.AddAttribute(86, "class", "sale-price");
                    builder.AddAttribute(87, CssScope);
                    builder.AddContent(88, $"{currencySymbol}{discountPrice:F2}");
                    builder.CloseElement();
                    builder.AddMarkupContent(89, " ");
                    builder.OpenElement(90, "span");
                    builder.AddAttribute(91, "class", "original-price");
                    builder.AddAttribute(92, CssScope);
                    builder.AddContent(93, $"{currencySymbol}{Price(productItems, selectedColor, hoverColor):F2}");
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            builder.OpenElement(94, "div");
            builder.AddAttribute(95, "class", "selected-color");
            builder.AddAttribute(96, CssScope);
            // The prompt appears only before any chip is hovered or clicked and when the family is
            // partly on sale; otherwise the hovered color's name wins over the selected one.
            if (hoverColor == null && selectedColor == null && someColorsOnSale && !allColorsOnSale)
            {
                builder.AddMarkupContent(97, "<span b-6pr9g257p2>Select Colors On Sale</span>");
            }
            else
            {
                builder.AddContent(98, hoverColor == null ? selectedColor?.ColorName : hoverColor.ColorName);
            }
            builder.CloseElement();

            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "product-colors-container");
            builder.AddAttribute(102, CssScope);
            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "product-colors-list " + (showAllColors ? "product-colors-list-expanded" : ""));
            builder.AddAttribute(105, CssScope);
            if (colors.Count > 0)
            {
                // Example: with 25 colors collapsed, hasMoreColors is true, 20 - 2 = 18 chips are
                // drawn and the button reads "+ 7", so the button takes two chip slots; with
                // exactly 20 colors all 20 show and no button appears.
                int maxColorChips = colorChipsPerRow * colorChipRows;
                bool hasMoreColors = colors.Count > maxColorChips;
                int shownColorCount = showAllColors ? colors.Count : hasMoreColors ? maxColorChips - 2 : maxColorChips;

                // Chips are ordered by ColorFamily before Take, so the collapsed view shows the
                // first families in that order.
                foreach (ProductColor color in colors.OrderBy(x => x.ColorFamily).Take(shownColorCount))
                {
                    builder.OpenComponent<ColorChipComponent>(106);
                    builder.AddAttribute(107, "Color", color);
                    // Each chip reports clicks and hover in and out; the mouse-out callback is
                    // wrapped as a parameterless Func, so the color argument is dropped.
                    builder.AddAttribute(108, "OnColorChipClick", EventCallback.Factory.Create<ProductColor>(this, new Func<ProductColor, Task>(ColorChipClick)));
                    builder.AddAttribute(109, "OnColorChipMouseIn", EventCallback.Factory.Create<ProductColor>(this, new Func<ProductColor, Task>(ColorChipMouseIn)));
                    builder.AddAttribute(110, "OnColorChipMouseOut", EventCallback.Factory.Create<ProductColor>(this, new Func<Task>(ColorChipMouseOut)));
                    builder.CloseComponent();
                }

                if (hasMoreColors && !showAllColors)
                {
                    builder.OpenElement(111, "button");
                    builder.AddAttribute(112, "class", "show-additional-colors-btn");
                    builder.AddAttribute(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ShowAllColors)));
                    builder.AddAttribute(114, "type", "button");
                    builder.AddAttribute(115, "aria-label", "Show all colors");
                    builder.AddAttribute(116, CssScope);
                    builder.AddMarkupContent(117, "+ ");
                    builder.AddContent(118, colors.Count - shownColorCount);
                    builder.CloseElement();
                }

                // The Hide button replaces the "+ N" button while expanded, so exactly one toggle
                // is shown whenever the list is expanded or overflows.
                if (showAllColors)
                {
                    builder.OpenElement(119, "button");
                    builder.AddAttribute(120, "class", "show-additional-colors-btn");
                    builder.AddAttribute(121, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(HideAllColors)));
                    builder.AddAttribute(122, "type", "button");
                    builder.AddAttribute(123, "aria-label", "Show all colors");
                    builder.AddAttribute(124, CssScope);
                    builder.AddMarkupContent(125, "Hide");
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            // The button is always drawn and opens the availability modal; the " & Add To Cart"
            // text is appended only when the account can order and the user is authenticated.
            builder.OpenElement(127, "button");
            builder.AddAttribute(128, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(AddToCart)));
            builder.AddAttribute(129, "class", "plp-btn cart-btn");
            builder.AddAttribute(130, "aria-label", "Check availability");
            builder.AddAttribute(131, CssScope);
            builder.AddMarkupContent(132, "Availablility");
            if (_appState.CustomerAccountState.CanOrder)
            {
                builder.OpenComponent<AuthorizeView>(133);
                builder.AddAttribute(134, "Authorized", (RenderFragment<AuthenticationState>)(context => cartTextBuilder =>
                {
                    cartTextBuilder.AddMarkupContent(135, " & Add To Cart");
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            // Offered only on non-fan-shop cards and only to authenticated users.
            if (!isFanshop)
            {
                builder.OpenComponent<AuthorizeView>(136);
                builder.AddAttribute(137, "Authorized", (RenderFragment<AuthenticationState>)(context => logoBuilder =>
                {
                    logoBuilder.OpenElement(138, "button");
                    logoBuilder.AddAttribute(139, "class", "plp-btn logo-btn");
                    logoBuilder.AddAttribute(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => AddALogo(selectedResult))));
                    logoBuilder.AddAttribute(141, CssScope);
                    logoBuilder.AddContent(142, "Add a Logo");
                    logoBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();

            // The style passed is the first eight characters of the material number, the same
            // prefix GetCartProductCount compares with StyleNumber.
            if (addingToIB)
            {
                builder.OpenComponent<AddToIdeaBoardComponent>(143);
                builder.AddAttribute(144, "UserAccount", account);
                builder.AddAttribute(145, "Style", selectedResult.MaterialNumber.Substring(0, 8));
                builder.AddAttribute(146, "ColorCode", selectedResult.ColorCode);
                builder.AddAttribute(147, "Logo", selectedResult.LogoNumber);
                builder.AddAttribute(148, "OnClose", EventCallback.Factory.Create<bool>(this, new Func<bool, Task>(OnAddToIBClose)));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// SetProductToDisplay must run first so CartChangeHandler has a variant to count; the
        /// handler then runs once for the initial badge before being subscribed for later changes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            SetProductToDisplay();

            CartChangeHandler();
            _appState.CartState.OnCartStateChanged += CartChangeHandler;

            account = _appState.CustomerAccountState.AccountID ?? 0;

            List<string> productColorCodes = productItems.Select(y => y.ColorCode).ToList();
            colors.RemoveAll(x => !productColorCodes.Contains(x.ColorKey));

            // All returns true for an empty list, so a family with no products counts as entirely
            // on sale.
            isFanshop = productItems.Any(x => !string.IsNullOrWhiteSpace(x.LogoTeam));

            someColorsOnSale = productItems.Any(x => x.HasSalePrice);

            allColorsOnSale = productItems.All(x => x.HasSalePrice);
        }

        /// <summary>
        /// Runs after initialization and whenever the parent re-renders: it resets to the default
        /// variant, then restores the clicked color's variant if the current products still have
        /// it, otherwise keeps the default.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            SetProductToDisplay();
            if (selectedColor != null)
                selectedResult = productItems.FirstOrDefault(x => x.ColorCode == selectedColor.ColorKey) ?? selectedResult;

            // Recomputed here because the family, and so the variant and colors, may have changed
            // with the new parameters.
            productCountInCart = selectedResult != null ? GetCartProductCount(selectedResult.StyleNumber, selectedResult.LogoNumber, colors, _appState.CartState.CartDisplays) : 0;
        }

        /// <summary>
        /// Called by the cart-state event, at initialization and after opening the add-to-cart
        /// modal; it does nothing until a variant is chosen.
        /// </summary>
        private void CartChangeHandler()
        {
            if (selectedResult == null)
            {
                return;
            }

            // StateHasChanged is called explicitly because the event can fire outside this
            // component's own event handling.
            productCountInCart = GetCartProductCount(selectedResult.StyleNumber, selectedResult.LogoNumber, colors, _appState.CartState.CartDisplays);

            StateHasChanged();
        }

        /// <summary>
        /// Counts cart lines whose material starts with the style number, whose logo matches (plain
        /// lines when the card has no logo, fan-shop lines whose first logo equals it) and whose
        /// color is one of the card's colors, then sums every size quantity; e.g. lines with {S:2,
        /// M:3} and {L:1} give 6. All family colors count, not only the selected one.
        /// </summary>
        private int GetCartProductCount(string styleNumber, string logoNumber, IEnumerable<ProductColor> colors, IEnumerable<CartDisplay> cartDisplays) =>
        cartDisplays
                .Where(x => x.Material.Substring(0, 8) == styleNumber)
                .Where(x => (!x.IsFanshopProduct && string.IsNullOrWhiteSpace(logoNumber)) || (x.IsFanshopProduct && x.Logos.First().LogoMaterial == logoNumber))
                .Where(x => colors.Any(color => color.ColorKey == x.Color))
                .Sum(x => x.QtyTable.Sum(qty => qty.Value));

        /// <summary>
        /// Priority: if any product has a logo and any has MannImage, the first with MannImage;
        /// else the default-color product when it has an image; else the first product with an
        /// image; else the first product. An empty list leaves selectedResult unchanged.
        /// </summary>
        private void SetProductToDisplay()
        {
            if (productItems != null && productItems.Count > 0)
            {
                if (productItems.Any(x => !string.IsNullOrEmpty(x.LogoNumber)) && productItems.Any(x => x.MannImage != null))
                {
                    selectedResult = productItems.First(x => x.MannImage != null);
                }
                else if (productItems.Any(x => x.DefaultColor == true) && !string.IsNullOrEmpty(productItems.First(x => x.DefaultColor == true).Image))
                {
                    selectedResult = productItems.First(x => x.DefaultColor == true);
                }
                else if (productItems.Any(x => !String.IsNullOrEmpty(x.Image)))
                {
                    selectedResult = productItems.First(x => !String.IsNullOrEmpty(x.Image));
                }
                else
                {
                    selectedResult = productItems.First();
                }
            }

            // Drops colors with no product whose ColorCode equals the ColorKey, so every chip maps
            // to a product and the chip handlers find a variant.
            List<string> productColorCodes = productItems.Select(y => y.ColorCode).ToList();

            colors.RemoveAll(x => !productColorCodes.Contains(x.ColorKey));
        }

        private void TrackSelect()
        {
            // A missing list index is reported as 0; the currently drawn variant is sent as the
            // item.
            analytics.TrackSelectItemEvent(AnalyticsListId, AnalyticsListName, AnalyticsListIndex ?? 0, selectedResult);
        }

        /// <summary>
        /// Opens the logo page in a new browser window through JS interop; the parameter is the
        /// field's value read at click time, and the material number is used only once a color was
        /// clicked.
        /// </summary>
        private async Task AddALogo(ProductDecorationBase selectedResult)
        {
            if (selectedColor != null)
                await js.InvokeVoidAsync("open", $"LogoDrop/{selectedResult.MaterialNumber}", "_blank");
            else
                await js.InvokeVoidAsync("open", $"LogoDrop/{selectedResult.StyleNumber}", "_blank");
        }

        /// <summary>
        /// Because the colors were trimmed to those with products, the lookup finds a variant for
        /// any chip in the list.
        /// </summary>
        private async Task ColorChipClick(ProductColor color)
        {
            selectedColor = color;

            // Clears every other chip's IsSelected so only the clicked chip is marked.
            colors.Where(x => x != selectedColor).ToList().ForEach(x => x.IsSelected = false);
            selectedResult = productItems.FirstOrDefault(x => x.ColorCode == color.ColorKey);
            color.IsSelected = true;

        }

        private async Task ColorChipMouseIn(ProductColor color)
        {
            hoverColor = color;
            // Chips other than the clicked one are cleared, so during a hover both the clicked
            // chip and the hovered chip are marked.
            colors.Where(x => x != selectedColor).ToList().ForEach(x => x.IsSelected = false);
            color.IsSelected = true;
            selectedResult = productItems.FirstOrDefault(x => x.ColorCode == color.ColorKey);
        }

        private async Task ColorChipMouseOut()
        {
            hoverColor = null;
            // This clears the hovered chip too, leaving only the clicked chip marked; the drawn
            // variant returns to the clicked color's, or to the default when nothing was clicked.
            colors.Where(x => x != selectedColor).ToList().ForEach(x => x.IsSelected = false);

            if (selectedColor != null)
                selectedResult = productItems.FirstOrDefault(x => x.ColorCode == selectedColor.ColorKey);
            else
                SetProductToDisplay();
        }

        private async Task AddToCart()
        {
            var modalConfig = new ModalOptions
            {
                Size = ModalSize.Custom,
                SizeCustomClass = "modal-eighty-eight",
            };

            // Fan-shop variants get a single logo line with fixed field values and a note made of
            // the eight-character style, the chosen or variant color and " : FanShop"; plain
            // variants send an empty list.
            var logos = !string.IsNullOrEmpty(selectedResult.LogoNumber)
                     ? new List<LineLogo>() {
                new LineLogo()
                {
                    CartID = (int)_appState.CartState.CartID,
                    MaterialColor = selectedResult.MaterialNumber,

                    LogoMaterial = selectedResult.LogoNumber,
                    LogoField1 = "LC",
                    LogoField2 = "S",
                    Notes = selectedResult.MaterialNumber.Substring(0, 8) + (selectedColor != null ? selectedColor.ColorKey : selectedResult.ColorCode) + " : FanShop"
                }
            }
                     : new List<LineLogo>();

            // The logos travel to the modal as a JSON string inside the parameters, not as
            // objects.
            string jsonLogoString = JsonSerializer.Serialize(logos);

            var parameters = new AddToCartParameters()
            {
                CartDisplayID = null,
                CartId = _appState.CartState.CartID,
                MaterialColor = selectedResult.MaterialNumber,
                MaterialDescription = productName,
                SiteID = _appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId,
                Logos = jsonLogoString
            };

            ModalParameters addToCartModalParameters = new ModalParameters();
            addToCartModalParameters.Add("Params", parameters);

            // The fuller title appears only for a logged-in account that can order, matching the
            // button text.
            string modalTitle = _appState.CustomerAccountState.AccountIsLoggedIn && _appState.CustomerAccountState.CanOrder ? "Availability & Add To Cart" : "Availability";

            Modal.Show<AddToCartComponent>(modalTitle, addToCartModalParameters, modalConfig);

            // Show is not awaited for a result, so this recount runs as soon as the modal opens;
            // later changes made inside the modal reach the badge only through the
            // OnCartStateChanged subscription.
            CartChangeHandler();
        }

        private async Task OnAddToIBClose(bool addedToBoard)
        {
            // A later close that reports nothing added does not clear an earlier success; the
            // child is removed either way.
            if (!addedToIB)
            {
                addedToIB = addedToBoard;
            }
            addingToIB = false;
        }

        private async Task AddLogo()
        {

        }

        /// <summary>
        /// No explicit StateHasChanged is needed: the event callback re-renders the card after the
        /// handler completes.
        /// </summary>
        private async Task ShowAllColors()
        {
            showAllColors = true;
        }

        private async Task HideAllColors()
        {
            showAllColors = false;
        }

        private ProductDecorationBase ProductByColor(List<ProductDecorationBase> products, ProductColor color)
        {
            // Returns the first product with the color's key, or null when none matches.
            return products.FirstOrDefault(x => x.ColorCode == color.ColorKey);
        }

        /// <summary>
        /// Hover wins over selection; with neither, or no matching product, the highest regular
        /// price in the family is used, e.g. products (original 20, price 15) and (no original,
        /// price 18) give 20.
        /// </summary>
        private decimal Price(List<ProductDecorationBase> products, ProductColor selectedColor, ProductColor? hoverColor)
        {
            ProductDecorationBase product = null;

            if (hoverColor != null)
            {
                product = ProductByColor(products, hoverColor);
            }
            else if (selectedColor != null)
            {
                product = ProductByColor(products, selectedColor);
            }

            return product == null ? products.Max(x => x.OriginalPrice ?? x.Price) : product.OriginalPrice ?? product.Price;
        }

        private decimal? DiscountPrice(List<ProductDecorationBase> products, ProductColor selectedColor, ProductColor? hoverColor, bool allColorsOnSale)
        {
            // With no chosen color and a partly-on-sale family, no sale price is shown.
            if (selectedColor == null && hoverColor == null && !allColorsOnSale)
                return null;

            ProductDecorationBase product = null;

            if (hoverColor != null)
            {
                product = ProductByColor(products, hoverColor);
            }
            else if (selectedColor != null)
            {
                product = ProductByColor(products, selectedColor);
            }
            else if (allColorsOnSale)
            {
                // With nothing chosen and every color on sale, the highest current price in the
                // family is shown as the sale price.
                return products.Max(x => x.Price);
            }

            // A chosen variant shows a sale only when it has an original price different from its
            // price: original 20 and price 15 gives 15, while 20 and 20 gives null and a single
            // price.
            return product is not null && product.OriginalPrice.HasValue && product.Price != product.OriginalPrice ? product.Price : null;
        }

        /// <summary>
        /// Removes the handler so the shared cart state stops calling StateHasChanged on a card
        /// that is no longer displayed.
        /// </summary>
        void IDisposable.Dispose()
        {
            _appState.CartState.OnCartStateChanged -= CartChangeHandler;
        }
    }
}
