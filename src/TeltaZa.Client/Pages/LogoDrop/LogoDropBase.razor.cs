/*
 * Runs a Blazor page where a signed-in user picks a product style and color, picks or uploads a
 * logo, and sees the logo placed on the product canvas along with alternate logo color-ups. Child
 * components report each choice back through callbacks: SetMaterialColorForRender,
 * SetMaterialFamily, SetLogoForRender and HandleCustomLogoUpload. Each callback updates the shared
 * state fields and then fetches images from the logo API over HttpClient. MaterialColorForRender
 * and LogoForRender together decide which requests run: first the logo image for the chosen color
 * code, then the list of color-ups, then one thumbnail per color-up. The loading flags and
 * LogoImageBase64 drive both the side-panel markup and the CanvasComponent, and StateHasChanged
 * calls around each request let spinners show while it waits. Account data comes from the shared
 * app state and is refreshed through that state's change event.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;

using TeltaZa.Client.Pages.LogoDrop.Canvas;
using TeltaZa.Client.Pages.LogoDrop.StyleSelect;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.Logos;
using TeltaZa.Shared.Models.Products;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;

namespace TeltaZa.Client.Pages.LogoDrop
{
    /// <summary>
    /// Page component reachable with or without a trailing Material segment. When the segment is
    /// present, it is applied to the style picker once the first render has finished.
    /// </summary>
    [Route("/logodrop")]
    [Route("/logodrop/{Material}")]
    public class LogoDropBase : ComponentBase, IAsyncDisposable
    {
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
        [Inject] private HttpClient httpClient { get; set; } = default!;
        [Inject] private Code.AppState appState { get; set; } = default!;
        /// <summary>
        /// Bound from the optional route segment. It is read only on the first OnAfterRenderAsync
        /// pass, so changing the route value later does not reselect a style.
        /// </summary>
        [Parameter] public string? Material { get; set; } = default;

        /// <summary>
        /// Filled in by the reference capture during rendering. ClearForm calls into it, so
        /// ClearForm can only run after the canvas has been rendered at least once.
        /// </summary>
        private CanvasComponent canvas = default!;
        /// <summary>
        /// Marker logo number given to uploaded logos. SetMaterialColorForRender uses it to skip
        /// refetching a logo the API cannot recolor. RemoveLetters shows it as "000000", because
        /// only the digits survive.
        /// </summary>
        private const string _customLogoNumber = "000000-Custom";
        /// <summary>
        /// Captured during rendering and used in OnAfterRenderAsync to apply the route's Material
        /// value; it is null until the first render has happened.
        /// </summary>
        private StyleSelect.StyleSelect styleSelect = default!;
        /// <summary>
        /// JavaScript module imported in OnInitializedAsync and released in DisposeAsync; null if
        /// the import has not completed.
        /// </summary>
        private IJSObjectReference? _logoDropModule;

        /// <summary>
        /// True while a main logo image request is in flight. The logo card then shows a spinner
        /// instead of the image, scale controls and color-ups.
        /// </summary>
        private bool LogoImageIsLoading { get; set; } = false;
        private bool ColorUpIsLoading { get; set; } = false;
        /// <summary>
        /// ColorUpIsLoading covers the color-up list request and ColorUpThumbnailIsLoading covers
        /// the thumbnail batch. The render shows the loading spinner if either one is true.
        /// </summary>
        private bool ColorUpThumbnailIsLoading { get; set; } = false;
        /// <summary>
        /// Expanded state of the two "Other Colors" accordions. Both start open, and ClearForm
        /// reopens them.
        /// </summary>
        private bool colorUpsDropdownVisible = true;
        private bool materialColorsDropdownVisible = true;

        /// <summary>
        /// Holds which logo source (on-file, search or upload) is chosen. It is also handed to the
        /// search child so that child can read or change the same state.
        /// </summary>
        private PageFlow PageFlowControl { get; } = new();
        /// <summary>
        /// An empty list means "no thumbnails" and shows a message; null makes the render show the
        /// "Loading Color Ups..." spinner instead. ClearForm sets it to null, and
        /// GetCustomLogoImage resets it to empty.
        /// </summary>
        private List<ColorUpForRender> LogoColorUpThumbnails { get; set; } = new();
        private bool LogoColorUpsLoadedWithoutError = true;

        /// <summary>
        /// Backing value for LogoScalePercentage; starts at 100 and is reset to 100 whenever a new
        /// logo is chosen with a material selected.
        /// </summary>
        private decimal _logoScalePercentage = 100;
        /// <summary>
        /// Selected product color. While it is null the logo choice area shows only a prompt, and
        /// its ColorCode picks the logo image variant.
        /// </summary>
        private ProductSearchResult? MaterialColorForRender { get; set; } = null;
        /// <summary>
        /// Sibling color variants of the selected style, supplied by StyleSelect and listed under
        /// the material card.
        /// </summary>
        private List<ProductSearchResult>? MaterialFamily { get; set; } = null;

        /// <summary>
        /// Percentage passed to the canvas. The setter only accepts values that are strictly
        /// positive and below decimal.MaxValue.
        /// </summary>
        private decimal LogoScalePercentage
        {
            get { return _logoScalePercentage; }
            set
            {
                // Out-of-range values are dropped silently and the old value stays. For example,
                // at 3%, pressing -5% would give -2, which is ignored, so the scale stays 3.
                if (value <= 0m || value >= decimal.MaxValue) { return; }
                _logoScalePercentage = value;
            }
        }

        private int? LogoColorUpOverride { get; set; } = null;
        /// <summary>
        /// Logo currently shown. A non-null value makes the logo card render, and its
        /// MaterialNumber is used in every logo API query.
        /// </summary>
        private StoredLogo? LogoForRender { get; set; }

        /// <summary>
        /// Color-up list returned by the API for the current logo and material. Its ColorUps drive
        /// the thumbnail batch.
        /// </summary>
        private LogoColorUps? PossibleColorUps { get; set; }
        /// <summary>
        /// Complete data URI (prefix plus base64 PNG), so it can be used directly as an img src and
        /// handed to the canvas.
        /// </summary>
        private string? LogoImageBase64 { get; set; }
        /// <summary>
        /// Set when the main logo request fails or throws. In the side panel it takes precedence
        /// over the image card and shows an error naming the logo and color code.
        /// </summary>
        private bool ErrorOccuredForLogoImage { get; set; }

        /// <summary>
        /// Both are filled from the app state by SetUserAccount and OnInitializedAsync, and passed
        /// to the on-file logo selector.
        /// </summary>
        public int? AccountId { get; set; } = null;
        public AuthenticationStateProvider? AuthStateProvider { get; set; }
        public CustomerAccount? UserAccount { get; set; } = null;

        /// <summary>
        /// Everything sits inside an AuthorizeView. Signed-in users get the two-row tool layout,
        /// and anyone else gets the home redirect component.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
#pragma warning disable BL0005
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(0);
            // The authorized layout has two rows. The top row holds the style picker and the logo
            // source choice; the bottom row holds the canvas and a side panel with the material
            // card and the logo card.
            __builder.AddAttribute(1, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
                __builder2.OpenComponent<Shared.DocumentTitle>(2);
                __builder2.AddAttribute(3, "Title", "Logo Drop");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(4, "\n        ");
                __builder2.AddMarkupContent(5, "<h2 class=\"card-title text-center mt-5\">Virtual Logo Drop Tool</h2>\n        ");
                __builder2.AddMarkupContent(6, "<p class=\"text-muted text-center mb-0\">Use this tool to quickly visualize a logo on our products.</p>\n\n        ");
                __builder2.OpenElement(7, "div");
                __builder2.AddAttribute(8, "class", "row m-0 mt-3 w-100 flex-nowrap");
                __builder2.OpenElement(9, "div");
                __builder2.AddAttribute(10, "class", "col-lg-8");
                __builder2.AddMarkupContent(11, "<h5 class=\"text-center\">Choose Style</h5>\n                ");
                __builder2.OpenElement(12, "div");
                // This row carries the invisible class, so it takes up layout space without being
                // shown or interacted with.
                __builder2.AddAttribute(13, "class", "invisible d-flex ");
                __builder2.OpenElement(14, "div");
                __builder2.AddAttribute(15, "class", "form-check form-check-inline");
                __builder2.AddMarkupContent(16, "<input class=\"form-check-input\" type=\"radio\">\n                        ");
                __builder2.OpenElement(17, "label");
                __builder2.AddAttribute(18, "class", "form-check-label");
                __builder2.AddAttribute(19, "for", "on-file-sap-radio");
                __builder2.OpenComponent<Shared.General.Tooltip>(20);
                __builder2.AddAttribute(21, "Text", "“On-File” logos are those that are associated to your Account, and the last used color-up will be the default logo that appears. For additional color-up choices, use the “Colors” button.");
                __builder2.AddAttribute(22, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddMarkupContent(23, "\n                                On File\n                            ");
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(24, "\n                <hr class=\"mt-1 mb-3\">\n                ");
                // StyleSelect receives the current color and reports back through three callbacks:
                // a color change, a family change, and a full reset through ClearForm.
                __builder2.OpenComponent<StyleSelect.StyleSelect>(25);
                __builder2.AddAttribute(26, "MaterialColor", MaterialColorForRender);
                __builder2.AddAttribute(27, "OnMaterialColorChange", (Func<TeltaZa.Shared.Models.Products.ProductSearchResult, Task>)(SetMaterialColorForRender));
                __builder2.AddAttribute(28, "OnMaterialFamilyChange", (Action<List<TeltaZa.Shared.Models.Products.ProductSearchResult>>)(SetMaterialFamily));
                __builder2.AddAttribute(29, "ClearForm", (Action)(ClearForm));
                // Keeps a handle on the StyleSelect instance so OnAfterRenderAsync can push the
                // route's Material into it.
                __builder2.AddComponentReferenceCapture(30, (__value) => {
                styleSelect = (TeltaZa.Client.Pages.LogoDrop.StyleSelect.StyleSelect)__value;
            }
            );
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(31, "\n\n            ");
                __builder2.OpenElement(32, "div");
                __builder2.AddAttribute(33, "class", "col-lg-4");
                __builder2.AddMarkupContent(34, "<h5 class=\"text-center\">Choose Logo</h5>");
                {
                    // Logo selection is offered only after a product color exists, because the
                    // logo requests need its color code for a matching image.
                    if (MaterialColorForRender is not null)
                    {
                        __builder2.OpenElement(35, "div");
                        __builder2.AddAttribute(36, "class", "d-flex flex-row justify-content-center");
                        __builder2.OpenElement(37, "div");
                        __builder2.AddAttribute(38, "class", "form-check form-check-inline");
                        __builder2.OpenElement(39, "input");
                        __builder2.AddAttribute(40, "class", "form-check-input");
                        __builder2.AddAttribute(41, "type", "radio");
                        __builder2.AddAttribute(42, "id", "on-file-sap-radio");
                        // Each radio's checked state is derived from PageFlowControl rather than
                        // bound, so the radio group always mirrors the current path.
                        __builder2.AddAttribute(43, "checked", PageFlowControl.Logo.CurrentPath == PageFlow.LogoChoice.Path.OnFileSAP);
                        // Changing a radio only switches the path. The re-render that follows the
                        // event swaps which selector component is shown below.
                        __builder2.AddAttribute(44, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (_) => PageFlowControl.Logo.SetLogoChoicePath(PageFlow.LogoChoice.Path.OnFileSAP)));
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(45, "\n                            ");
                        __builder2.OpenElement(46, "label");
                        __builder2.AddAttribute(47, "class", "form-check-label");
                        __builder2.AddAttribute(48, "for", "on-file-sap-radio");
                        __builder2.OpenComponent<Shared.General.Tooltip>(49);
                        __builder2.AddAttribute(50, "Text", "“On-File” logos are those that are associated to your Account, and the last used color-up will be the default logo that appears. For additional color-up choices, use the “Colors” button.");
                        __builder2.AddAttribute(51, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddMarkupContent(52, "\n                                    On File\n                                ");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(53, "\n                \n                        ");
                        __builder2.OpenElement(54, "div");
                        __builder2.AddAttribute(55, "class", "form-check form-check-inline");
                        __builder2.OpenElement(56, "input");
                        __builder2.AddAttribute(57, "class", "form-check-input");
                        __builder2.AddAttribute(58, "type", "radio");
                        __builder2.AddAttribute(59, "id", "on-file-search-radio");
                        __builder2.AddAttribute(60, "checked", PageFlowControl.Logo.CurrentPath == PageFlow.LogoChoice.Path.OnFileSearch);
                        __builder2.AddAttribute(61, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (_) => PageFlowControl.Logo.SetLogoChoicePath(PageFlow.LogoChoice.Path.OnFileSearch)));
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(62, "\n                            ");
                        __builder2.AddMarkupContent(63, "<label class=\"form-check-label\" for=\"on-file-search-radio\">Search</label>");
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(64, "\n\n                        ");
                        __builder2.OpenElement(65, "div");
                        __builder2.AddAttribute(66, "class", "form-check form-check-inline");
                        __builder2.OpenElement(67, "input");
                        __builder2.AddAttribute(68, "class", "form-check-input");
                        __builder2.AddAttribute(69, "type", "radio");
                        __builder2.AddAttribute(70, "id", "upload-radio");
                        __builder2.AddAttribute(71, "checked", PageFlowControl.Logo.CurrentPath == PageFlow.LogoChoice.Path.Upload);
                        __builder2.AddAttribute(72, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (_) => PageFlowControl.Logo.SetLogoChoicePath(PageFlow.LogoChoice.Path.Upload)));
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(73, "\n                            ");
                        __builder2.OpenElement(74, "label");
                        __builder2.AddAttribute(75, "class", "form-check-label");
                        __builder2.AddAttribute(76, "for", "upload-radio");
                        __builder2.OpenComponent<Shared.General.Tooltip>(77);
                        __builder2.AddAttribute(78, "HTML", "<p class=\'mt-0\'>If you upload new logo artwork, please use a <b>JPG</b>, <b>PNG</b>, <b>BMP</b>, or <b>AI</b> file type. Quality of the virtual logo drop will be best if uploaded logo artwork is at least 300 by 300 pixels.</p>\n                                               <p class=\'mb-0\'>If you choose to upload a logo into this tool, it will be available for this session only.</p>");
                        __builder2.AddAttribute(79, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddMarkupContent(80, "\n                                    Upload\n                                ");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(81, "<hr class=\"mt-1 mb-3\">");
                        // Shows exactly one selector for the current path. Any path other than
                        // OnFileSAP and OnFileSearch falls through to the upload selector.
                        if (PageFlowControl.Logo.CurrentPath == PageFlow.LogoChoice.Path.OnFileSAP)
                        {
                            __builder2.OpenComponent<LogoSelect.OnFileSAP>(82);
                            __builder2.AddAttribute(83, "UserAccount", UserAccount);
                            __builder2.AddAttribute(84, "UserAccountId", AccountId);
                            __builder2.AddAttribute(85, "LogoForRender", LogoForRender);
                            __builder2.AddAttribute(86, "OnLogoForRenderChange", (Func<StoredLogo, Task>)(SetLogoForRender));
                            __builder2.CloseComponent();
                        }
                        else if (PageFlowControl.Logo.CurrentPath == PageFlow.LogoChoice.Path.OnFileSearch)
                        {
                            __builder2.OpenComponent<LogoSelect.OnFileSearch>(87);
                            __builder2.AddAttribute(88, "PageFlowControl", PageFlowControl);
                            __builder2.AddAttribute(89, "LogoForRender", LogoForRender);
                            __builder2.AddAttribute(90, "OnLogoForRenderChange", (Func<StoredLogo, Task>)(SetLogoForRender));
                            __builder2.CloseComponent();
                        }
                        else
                        {
                            __builder2.OpenComponent<LogoSelect.Upload>(91);
                            // The upload child gets HandleCustomLogoUpload directly and receives
                            // its result object to show success or failure.
                            __builder2.AddAttribute(92, "OnLogoImageUpload", (Func<IBrowserFile, bool, Task<TeltaZa.Shared.Models.General.ApiResponseResult<string>>>)(HandleCustomLogoUpload));
                            __builder2.CloseComponent();
                        }
                    }
                    else
                    {
                        __builder2.AddMarkupContent(93, "<p class=\"text-center\">Please choose a style...</p>");
                    }
                }
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(94, "\n\n        ");
                __builder2.OpenElement(95, "div");
                __builder2.AddAttribute(96, "class", "row m-0 mt-3");
                __builder2.AddAttribute(97, "id", "canvas-playground-row");
                __builder2.OpenElement(98, "div");
                __builder2.AddAttribute(99, "class", "col-lg-8 pe-0");
                // The canvas is given the logo, its image data, the product color and the scale on
                // every render, so any state change here reaches it through parameters.
                __builder2.OpenComponent<Canvas.CanvasComponent>(100);
                __builder2.AddAttribute(101, "LogoForRender", LogoForRender);
                __builder2.AddAttribute(102, "LogoImageBase64", LogoImageBase64);
                __builder2.AddAttribute(103, "MaterialColorForRender", MaterialColorForRender);
                __builder2.AddAttribute(104, "LogoScalePercentage", LogoScalePercentage);
                __builder2.AddComponentReferenceCapture(105, (__value) => {
                canvas = (TeltaZa.Client.Pages.LogoDrop.Canvas.CanvasComponent)__value;
            }
            );
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(106, "\n\n            ");
                __builder2.OpenElement(107, "div");
                __builder2.AddAttribute(108, "class", "col-lg-4 d-flex flex-row justify-content-center");
                __builder2.AddAttribute(109, "id", "material-and-logo-choices");
                __builder2.AddAttribute(110, "style", "max-height:100%;");
                __builder2.OpenElement(111, "div");
                __builder2.AddAttribute(112, "class", "col-lg-6");
                {
                    // The material card appears only when the selected color has a non-empty
                    // MannImage value, which is used to build the product image address.
                    if (!string.IsNullOrEmpty(((TeltaZa.Shared.Models.Products.ProductBase?)MaterialColorForRender)?.MannImage))
                    {
                        __builder2.OpenElement(113, "div");
                        __builder2.AddAttribute(114, "class", "card");
                        __builder2.AddAttribute(115, "style", "max-height:100%;");
                        __builder2.OpenElement(116, "img");
                        // The image source is built by concatenating MannImage between a fixed
                        // image-service prefix and fixed sizing and quality query parameters; the
                        // same pattern is reused for each family entry.
                        __builder2.AddAttribute(117, "src", "https://s7d4.scene7.com/is/image/TorteNia/" + ((TeltaZa.Shared.Models.Products.ProductBase?)MaterialColorForRender).MannImage + "?layer=comp&wid=300&hei=300&fmt=jpeg&qlt=100,0&op_sharpen=1&resMode=norm&op_usm=0.5,1.0,0.0,0");
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(118, "\n\n                            ");
                        __builder2.OpenElement(119, "div");
                        __builder2.AddAttribute(120, "class", "card-body d-flex flex-column p-0 overflow-hidden");
                        __builder2.OpenElement(121, "small");
                        __builder2.AddAttribute(122, "class", "text-center px-2");
                        __builder2.OpenElement(123, "b");
                        __builder2.AddContent(124, ((TeltaZa.Shared.Models.Products.ProductBase?)MaterialColorForRender).StyleNumber);
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(125, "\n                                ");
                        __builder2.OpenElement(126, "small");
                        __builder2.AddAttribute(127, "class", "text-center px-2");
                        __builder2.AddContent(128, ((TeltaZa.Shared.Models.Products.ProductBase?)MaterialColorForRender).MaterialDescription);
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(129, "\n\n                                ");
                        __builder2.OpenElement(130, "h5");
                        __builder2.AddAttribute(131, "class", "m-0");
                        __builder2.OpenElement(132, "button");
                        __builder2.AddAttribute(133, "class", "accordion-button");
                        __builder2.AddAttribute(134, "type", "button");
                        __builder2.AddAttribute(135, "aria-expanded", materialColorsDropdownVisible);
                        __builder2.AddAttribute(136, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ToggleMaterialColorsDropdown));
                        __builder2.AddContent(137, "Other Colors");
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                        // A null or empty family list shows a "no alternate colors" note.
                        // Otherwise the list shows only while the accordion is expanded.
                        if (MaterialFamily != null && MaterialFamily.Count > 0)
                        {
                            if (materialColorsDropdownVisible)
                            {
                                __builder2.OpenElement(138, "div");
                                __builder2.AddAttribute(139, "id", "material-color-list");
                                __builder2.AddAttribute(140, "class", "p-2");
                                __builder2.AddAttribute(141, "style", "overflow-y:scroll;");
                                {
                                    foreach (var materialColor in MaterialFamily)
                                    {
                                        __builder2.OpenElement(142, "button");
                                        __builder2.AddAttribute(143, "class", "col-lg-12 my-2 btn btn-outline-secondary");
                                        __builder2.AddAttribute(144, "type", "button");
                                        // Each button's lambda captures its own loop variable, so
                                        // clicking selects that entry through the same path
                                        // StyleSelect uses.
                                        __builder2.AddAttribute(145, "onclick", (Func<Task>)(() => SetMaterialColorForRender(materialColor)));
                                        __builder2.OpenElement(146, "img");
                                        __builder2.AddAttribute(147, "style", "width: 100%;");
                                        __builder2.AddAttribute(148, "src", "https://s7d4.scene7.com/is/image/TorteNia/" + materialColor.MannImage + "?layer=comp&wid=300&hei=300&fmt=jpeg&qlt=100,0&op_sharpen=1&resMode=norm&op_usm=0.5,1.0,0.0,0");
                                        __builder2.AddAttribute(149, "alt", "Alternate Shirt Coloration - " + materialColor.ColorDescription);
                                        __builder2.CloseElement();
                                        __builder2.AddMarkupContent(150, "\n                                                    ");
                                        __builder2.OpenElement(151, "p");
                                        __builder2.AddAttribute(152, "class", "text-center px-3");
                                        __builder2.AddContent(153, materialColor.ColorDescription);
                                        __builder2.CloseElement();
                                        __builder2.CloseElement();
                                    }
                                }
                                __builder2.CloseElement();
                            }
                        }
                        else
                        {
                            __builder2.AddMarkupContent(154, "<p>No alternate colors found...</p>");
                        }
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                    }
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(155, "\n\n                ");
                __builder2.OpenElement(156, "div");
                __builder2.AddAttribute(157, "class", "col-lg-6 me-2");
                {
                    // The error message takes precedence over the card. It reads
                    // MaterialColorForRender.ColorCode, because a logo can also be loaded with no
                    // material selected.
                    if (LogoForRender != null && ErrorOccuredForLogoImage == true)
                    {
                        __builder2.OpenElement(158, "div");
                        __builder2.AddAttribute(159, "class", "text-danger px-3");
                        __builder2.AddContent(160, "An error occured trying to fetch logo \'");
                        // Only the digits of the logo number are shown. For example, the custom
                        // marker "000000-Custom" displays as 000000.
                        __builder2.AddContent(161, RemoveLetters(LogoForRender.MaterialNumber));
                        __builder2.AddContent(162, "\' for color code \'");
                        __builder2.AddContent(163, ((TeltaZa.Shared.Models.Products.ProductBase?)MaterialColorForRender).ColorCode);
                        __builder2.AddContent(164, "\'.");
                        __builder2.CloseElement();
                    }
                    else if (LogoForRender != null)
                    {
                        __builder2.OpenElement(165, "div");
                        __builder2.AddAttribute(166, "class", "card");
                        __builder2.AddAttribute(167, "style", "max-height:100%;");
                        {
                            // While the main image loads, the whole card body is replaced by a
                            // spinner. After loading, an empty LogoImageBase64 shows the failure
                            // text.
                            if (!LogoImageIsLoading)
                            {
                                if (!string.IsNullOrEmpty(LogoImageBase64))
                                {
                                    __builder2.OpenElement(168, "div");
                                    __builder2.AddAttribute(169, "class", "p-1");
                                    // A darker backdrop is used unless the product's color code
                                    // equals "WH". A null material also gets the darker backdrop,
                                    // because null is not equal to "WH".
                                    __builder2.AddAttribute(170, "style", (MaterialColorForRender?.ColorCode != "WH") ? "background-color:#adb5bd;" : "background-color:#f8f9fa");
                                    __builder2.OpenElement(171, "img");
                                    __builder2.AddAttribute(172, "src", LogoImageBase64);
                                    __builder2.AddAttribute(173, "style", "width:100%;");
                                    __builder2.CloseElement();
                                    __builder2.CloseElement();
                                    __builder2.OpenElement(174, "div");
                                    __builder2.AddAttribute(175, "class", "card-body d-flex flex-column p-0 overflow-hidden");
                                    __builder2.OpenElement(176, "small");
                                    __builder2.AddAttribute(177, "class", "text-center p-2");
                                    __builder2.OpenElement(178, "b");
                                    __builder2.AddContent(179, RemoveLetters(LogoForRender.MaterialNumber));
                                    __builder2.CloseElement();
                                    __builder2.CloseElement();
                                    __builder2.AddMarkupContent(180, "\n                                        ");
                                    __builder2.OpenElement(181, "small");
                                    __builder2.AddAttribute(182, "class", "text-center p-2");
                                    __builder2.AddContent(183, LogoForRender.MaterialDescription);
                                    __builder2.CloseElement();
                                    // The scale buttons and color-up section render only when the
                                    // logo has a non-empty MaterialNumber, which holds for API
                                    // logos and for uploaded logos given the marker number.
                                    if (!string.IsNullOrEmpty(LogoForRender.MaterialNumber))
                                    {
                                        if (LogoForRender is not null && ErrorOccuredForLogoImage == false)
                                        {
                                            __builder2.AddMarkupContent(184, "<hr>\n                                                ");
                                            __builder2.OpenElement(185, "div");
                                            __builder2.AddAttribute(186, "class", "d-flex justify-content-between px-1");
                                            __builder2.OpenElement(187, "div");
                                            __builder2.AddAttribute(188, "class", "d-flex flex-column");
                                            __builder2.OpenElement(189, "button");
                                            __builder2.AddAttribute(190, "class", "btn btn-sm btn-outline-primary");
                                            __builder2.AddAttribute(191, "type", "button");
                                            // Each button passes a signed step to
                                            // ModifyLogoScalePercentage. The setter guard keeps
                                            // the result above zero.
                                            __builder2.AddAttribute(192, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ModifyLogoScalePercentage(-1)));
                                            __builder2.AddContent(193, "-1%");
                                            __builder2.CloseElement();
                                            __builder2.AddMarkupContent(194, "\n                                                        ");
                                            __builder2.OpenElement(195, "button");
                                            __builder2.AddAttribute(196, "class", "btn btn-sm btn-outline-primary");
                                            __builder2.AddAttribute(197, "type", "button");
                                            __builder2.AddAttribute(198, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ModifyLogoScalePercentage(-5)));
                                            __builder2.AddContent(199, "-5%");
                                            __builder2.CloseElement();
                                            __builder2.CloseElement();
                                            __builder2.AddMarkupContent(200, "\n                                                    ");
                                            __builder2.OpenElement(201, "div");
                                            __builder2.AddAttribute(202, "class", "align-self-center text-center");
                                            __builder2.AddMarkupContent(203, "Logo Scale: <br> ");
                                            __builder2.AddContent(204, LogoScalePercentage);
                                            __builder2.AddContent(205, " %");
                                            __builder2.CloseElement();
                                            __builder2.AddMarkupContent(206, "\n                                                    ");
                                            __builder2.OpenElement(207, "div");
                                            __builder2.AddAttribute(208, "class", "d-flex flex-column align-items-end");
                                            __builder2.OpenElement(209, "button");
                                            __builder2.AddAttribute(210, "class", "btn btn-sm btn-outline-primary");
                                            __builder2.AddAttribute(211, "type", "button");
                                            __builder2.AddAttribute(212, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ModifyLogoScalePercentage(+1)));
                                            __builder2.AddContent(213, "+1%");
                                            __builder2.CloseElement();
                                            __builder2.AddMarkupContent(214, "\n                                                        ");
                                            __builder2.OpenElement(215, "button");
                                            __builder2.AddAttribute(216, "class", "btn btn-sm btn-outline-primary");
                                            __builder2.AddAttribute(217, "type", "button");
                                            __builder2.AddAttribute(218, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ModifyLogoScalePercentage(5)));
                                            __builder2.AddContent(219, "+5%");
                                            __builder2.CloseElement();
                                            __builder2.CloseElement();
                                            __builder2.CloseElement();
                                            __builder2.AddMarkupContent(220, "\n                                                <hr class=\"mb-0\">");
                                        }
                                        // A null thumbnail list falls to the "Loading Color
                                        // Ups..." block at the end; that block is separate from
                                        // the spinner shown while the loading flags are set.
                                        if (LogoColorUpThumbnails is not null)
                                        {
                                            __builder2.OpenElement(221, "h5");
                                            __builder2.AddAttribute(222, "class", "m-0");
                                            __builder2.AddAttribute(223, "id", "logo-color-ups-header");
                                            __builder2.OpenElement(224, "button");
                                            __builder2.AddAttribute(225, "class", "accordion-button");
                                            __builder2.AddAttribute(226, "type", "button");
                                            __builder2.AddAttribute(227, "aria-expanded", colorUpsDropdownVisible);
                                            __builder2.AddAttribute(228, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ToggleColorUpsDropdown()));
                                            __builder2.AddContent(229, "Other Colors");
                                            __builder2.CloseElement();
                                            __builder2.CloseElement();
                                            // Either loading flag shows the spinner. The thumbnail
                                            // count is checked only once both requests have
                                            // finished.
                                            if ((ColorUpIsLoading == true || ColorUpThumbnailIsLoading == true))
                                            {
                                                __builder2.OpenComponent<Shared.LoadingSpinner>(230);
                                                __builder2.AddAttribute(231, "Text", "Alternate Colorup Images are Loading...");
                                                __builder2.CloseComponent();
                                            }
                                            else if (LogoColorUpThumbnails.Count > 0)
                                            {
                                                if (colorUpsDropdownVisible)
                                                {
                                                    __builder2.OpenElement(232, "div");
                                                    __builder2.AddAttribute(233, "id", "logo-color-ups-body");
                                                    __builder2.AddAttribute(234, "style", "overflow-y:scroll;");
                                                    {
                                                        foreach (var image in LogoColorUpThumbnails)
                                                        {
                                                            __builder2.OpenElement(235, "div");
                                                            __builder2.AddAttribute(236, "class", "col-lg-12 my-2 p-3");
                                                            {
                                                                if (image is not null)
                                                                {
                                                                    __builder2.OpenElement(237, "button");
                                                                    __builder2.AddAttribute(238, "class", "col-lg-12 my-2 btn btn-outline-secondary");
                                                                    __builder2.AddAttribute(239, "type", "button");
                                                                    // Clicking a thumbnail fetches that color-up variant
                                                                    // of the current logo and replaces the main image;
                                                                    // it does not change the thumbnail list.
                                                                    __builder2.AddAttribute(240, "onclick", (Func<Task>)(() => SetLogoColorUpOverride(image.ColorUpId)));
                                                                    __builder2.OpenElement(241, "img");
                                                                    // Thumbnails hold bare base64, unlike
                                                                    // LogoImageBase64, so the data URI prefix is added
                                                                    // here.
                                                                    __builder2.AddAttribute(242, "src", "data:image/png;base64, " + image.Base64);
                                                                    __builder2.AddAttribute(243, "alt", "Alternate Logo ColorUp");
                                                                    __builder2.CloseElement();
                                                                    __builder2.CloseElement();
                                                                }
                                                                else
                                                                {
                                                                    __builder2.AddMarkupContent(244, "<p>Could not stitch logo...</p>");
                                                                }
                                                            }
                                                            __builder2.CloseElement();
                                                        }
                                                    }
                                                    __builder2.CloseElement();
                                                }
                                            }
                                            else if (MaterialColorForRender is null)
                                            {
                                                __builder2.AddMarkupContent(245, "<p class=\"text-center m-0\">No shirt selected for color ups...</p>");
                                            }
                                            else
                                            {
                                                __builder2.AddMarkupContent(246, "<p class=\"text-center m-0\">No color ups found...</p>");
                                            }
                                        }
                                        else
                                        {
                                            __builder2.AddMarkupContent(247, "<div class=\"mt-3 w-100 h-100 d-flex flex-column align-items-center justify-content-center\"><div class=\"spinner-border\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>\n                                                    <p>Loading Color Ups...</p></div>");
                                        }
                                    }
                                    __builder2.CloseElement();
                                }
                                else
                                {
                                    __builder2.AddMarkupContent(248, "<div class=\"p-3\"><p class=\"text-center\">Logo Image failed to load.</p>\n                                        <p class=\"p-0 text-center\">Please contact us with the logo number and any other relevant information for help, or select another logo.</p></div>");
                                }
                            }
                            else
                            {
                                __builder2.AddMarkupContent(249, "<div class=\"w-100 h-100 d-flex flex-column align-items-center justify-content-center\"><div class=\"spinner-border\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>\n                                    <p>Loading Logo Image...</p></div>");
                            }
                        }
                        __builder2.CloseElement();
                    }
                }
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            ));
            // Visitors who are not signed in see only the home redirect component, so none of the
            // tool's requests are triggered for them.
            __builder.AddAttribute(250, "NotAuthorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
                __builder2.OpenComponent<Shared.HomeRedirect>(251);
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
#pragma warning restore BL0005
        }

        /// <summary>
        /// GetColorUpThumbnailsAsync closes this accordion while the thumbnails load and restores
        /// the saved value afterwards.
        /// </summary>
        private void ToggleColorUpsDropdown()
        {
            colorUpsDropdownVisible = !colorUpsDropdownVisible;
        }
        private void ToggleMaterialColorsDropdown()
        {
            materialColorsDropdownVisible = !materialColorsDropdownVisible;
        }

        /// <summary>
        /// Adds the signed step to the current percentage through the guarded setter, then
        /// re-renders so the canvas receives the new scale. For example, 100 with +5 becomes 105.
        /// </summary>
        private void ModifyLogoScalePercentage(int Modifier)
        {
            LogoScalePercentage += Modifier;
            StateHasChanged();
        }

        /// <summary>
        /// Posts the browser file as multipart form data to the custom logo endpoint. On success it
        /// starts loading the processed image in the background and returns the API's file name in
        /// the result.
        /// </summary>
        private async Task<TeltaZa.Shared.Models.General.ApiResponseResult<string>> HandleCustomLogoUpload(IBrowserFile File, bool KnockoutImageBackground)
        {
            // Upload limit in bytes, passed to OpenReadStream and quoted in the failure message.
            long maxFileSize = 1024000;
            MultipartFormDataContent fileContent = new MultipartFormDataContent();
            StreamContent fileUploadContent;
            try
            {
                // OpenReadStream throws when the file's size is above the limit. The catch turns
                // that into a failed result, so for a 2,000,000-byte file the message reports both
                // sizes.
                fileUploadContent = new StreamContent(File.OpenReadStream((long)maxFileSize));
                fileUploadContent.Headers.ContentType = new MediaTypeHeaderValue(File.ContentType);
                fileContent.Add(fileUploadContent, "file", File.Name);
            }
            catch (Exception)
            {
                // The size text is added only when the size caused the failure; other errors in
                // building the request get just the generic prefix.
                return new TeltaZa.Shared.Models.General.ApiResponseResult<string>() { Success = false, Message = "Image invalid for upload. " + (File.Size > maxFileSize ? $"Maximum file size is {maxFileSize} bytes. Your file was {File.Size} bytes." : ""), Result = null };
            }

            var customLogoHttpRequest = new HttpRequestMessage(HttpMethod.Post, "apis/logo/CustomLogo");
            // The background-knockout choice travels as a header whose value is the boolean's
            // text, "True" or "False".
            customLogoHttpRequest.Headers.Add("Knockout", KnockoutImageBackground.ToString());
            customLogoHttpRequest.Content = fileContent;
            var response = await httpClient.SendAsync(customLogoHttpRequest);
            if (response.IsSuccessStatusCode)
            {
                // The response body is the server-side file name. It is passed to
                // GetCustomLogoImage in place of the user's file name when fetching the image.
                var trustedFileName = await response.Content.ReadAsStringAsync();
                // The discard starts the image fetch without awaiting it, so this method returns
                // its result while the logo card fills in later through GetCustomLogoImage's own
                // StateHasChanged.
                _ = GetCustomLogoImage(trustedFileName, File.Name);
            }
            // Success mirrors the HTTP status. Result holds the body text on success and an empty
            // string otherwise, and Message is the request description text.
            var apiResponse = new TeltaZa.Shared.Models.General.ApiResponseResult<string>()
            {
                Success = response.IsSuccessStatusCode,
                Message = response.RequestMessage?.ToString() ?? "",
                Result = response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : string.Empty
            };
            return apiResponse;
        }

        /// <summary>
        /// Fetches the processed upload by its server file name and makes it the current logo. The
        /// user's original file name becomes the description shown under the image.
        /// </summary>
        private async Task GetCustomLogoImage(string trustedFileName, string userFileName)
        {
            var logoImageHttpResponse = await httpClient.GetAsync("apis/logo/CustomLogo?LogoName=" + trustedFileName);
            if (logoImageHttpResponse.IsSuccessStatusCode)
            {
                // Uploaded logos get the marker number rather than a catalog number, which later
                // stops material changes from requesting a recolored version.
                LogoForRender = new StoredLogo()
                {
                    MaterialDescription = userFileName,
                    MaterialNumber = _customLogoNumber
                };
                LogoImageBase64 = "data:image/png;base64, " + Convert.ToBase64String(await logoImageHttpResponse.Content.ReadAsByteArrayAsync());
                // Color-up state left over from the previous logo is cleared. An empty thumbnail
                // list shows "No color ups found" instead of the loading block.
                LogoColorUpOverride = null;
                PossibleColorUps = null;
                LogoColorUpThumbnails = new();
            }
            // Re-renders even when the request failed, in which case the previous logo stays
            // displayed.
            StateHasChanged();
        }
        /// <summary>
        /// Requests the current logo recolored with the given color-up and swaps it in as the main
        /// image. The loading flag hides the card body during the request.
        /// </summary>
        private async Task SetLogoColorUpOverride(int ColorUpId)
        {
            try
            {
                LogoImageIsLoading = true;
                var logoImageHttpResponse = await httpClient.GetAsync($"/apis/logo/GetColoredLogo?LogoNumber={LogoForRender.MaterialNumber}&ColorUpId={ColorUpId}");
                if (logoImageHttpResponse.IsSuccessStatusCode)
                {
                    // Only a successful response replaces the image. On a failed status or an
                    // exception the previous image stays and the flag is still cleared in finally.
                    LogoImageBase64 = "data:image/png;base64, " + Convert.ToBase64String(await logoImageHttpResponse.Content.ReadAsByteArrayAsync());
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                LogoImageIsLoading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Called by the on-file and search selectors. It loads the chosen logo for the selected
        /// product color, then its color-ups, then their thumbnails, in that order.
        /// </summary>
        private async Task SetLogoForRender(StoredLogo Logo)
        {
            // The same instance or a null logo is ignored, so picking the current logo again does
            // not repeat the requests.
            if (LogoForRender == Logo || Logo is null)
            {
                return;
            }

            if (MaterialColorForRender is not null)
            {
                // A new logo starts at full scale. The reset happens only in this branch, so a
                // logo chosen with no material keeps the previous scale.
                LogoScalePercentage = 100;
                var colorCode = MaterialColorForRender.ColorCode;
                // The steps run in sequence: the thumbnail batch needs the PossibleColorUps filled
                // in by the second call, and a failed or empty list skips it.
                await GetLogoForRenderAsync(Logo, colorCode);
                await GetLogoColorUpsAsync(Logo, colorCode);
                if (PossibleColorUps?.ColorUps is not null)
                    await GetColorUpThumbnailsAsync(Logo, PossibleColorUps.ColorUps);
            }
            else
            {
                // With no product selected there is no color code, so the fixed code "BL" is used
                // and no color-ups are fetched.
                await GetLogoForRenderAsync(Logo, "BL");
            }
            StateHasChanged();
        }
        /// <summary>
        /// Called by StyleSelect and by the family buttons. It switches the product color and, for
        /// catalog logos, reloads the logo image and color-ups for the new color.
        /// </summary>
        private async Task SetMaterialColorForRender(ProductSearchResult? MaterialColor)
        {
            if (MaterialColor is null)
            {
                return;
            }
            // Materials are compared by MaterialNumber, not by reference, so reselecting the same
            // variant does nothing.
            if (MaterialColor.MaterialNumber == MaterialColorForRender?.MaterialNumber)
            {
                return;
            }
            MaterialColorForRender = MaterialColor;
            // Renders the new product first so the canvas and material card update before the
            // slower logo requests start.
            StateHasChanged();
            // Uploaded logos keep their image as-is, because the marker number is not a catalog
            // logo the API can recolor.
            if (LogoForRender is not null && LogoForRender.MaterialNumber != _customLogoNumber)
            {
                var colorCode = MaterialColorForRender.ColorCode;
                await GetLogoForRenderAsync(LogoForRender, colorCode);
                await GetLogoColorUpsAsync(LogoForRender, colorCode);
                if (PossibleColorUps?.ColorUps is not null)
                    await GetColorUpThumbnailsAsync(LogoForRender, PossibleColorUps.ColorUps);
            }
            StateHasChanged();
        }
        /// <summary>
        /// Stores the list only and does not call StateHasChanged, so the family list appears on
        /// the component's next render.
        /// </summary>
        private void SetMaterialFamily(List<ProductSearchResult> productFamily)
        {
            MaterialFamily = productFamily;
        }

        /// <summary>
        /// Requests one thumbnail per color-up at the same time and, once all have answered,
        /// replaces the list in the same order as ColorUps.
        /// </summary>
        private async Task GetColorUpThumbnailsAsync(StoredLogo Logo, List<ColorUp> ColorUps)
        {
            // The accordion's open state is saved, then the list is emptied and collapsed with the
            // loading flag on, so the spinner shows during the batch.
            var previousMenuOpenState = colorUpsDropdownVisible;
            LogoColorUpThumbnails = new();
            colorUpsDropdownVisible = false;
            ColorUpThumbnailIsLoading = true;
            this.StateHasChanged();

            var logoImageTasks = new List<Task<(int colorUpId, HttpResponseMessage httpResponse)>>();
            foreach (var colorUp in ColorUps)
            {
                // Each lambda captures its own colorUp and returns the id with the response, so
                // the id stays paired with its image after the batch completes.
                Func<Task<(int colorUpId, HttpResponseMessage httpResponse)>> requestTask = async () =>
                {
                    var mapIdAndResponse = colorUp.Id;
                    var logoImageHttpResponse = await httpClient.GetAsync($"apis/logo/GetColoredLogoThumbnail?LogoNumber={Logo.MaterialNumber}&ColorUpId={colorUp.Id}");
                    return (mapIdAndResponse, logoImageHttpResponse);
                };
                // Invoking the lambda starts the request immediately. The tasks in the list run
                // concurrently rather than one after another.
                logoImageTasks.Add(requestTask());

            }
            try
            {
                // If any single request throws, WhenAll rethrows and the catch leaves the list
                // empty, so one failure discards the whole batch.
                await Task.WhenAll(logoImageTasks.ToArray());
                LogoColorUpThumbnails = logoImageTasks.Select(t =>
                {
                    return new ColorUpForRender()
                    {
                        Base64 = Convert.ToBase64String((t.Result.httpResponse.Content.ReadAsStream() as MemoryStream).ToArray()),
                        ColorUpId = t.Result.colorUpId
                    };
                }).ToList();
            }
            catch (Exception)
            {

            }
            finally
            {
                // The finally block restores the saved accordion state and clears the loading flag
                // on both the success and the failure path.
                colorUpsDropdownVisible = previousMenuOpenState;
                ColorUpThumbnailIsLoading = false;
                this.StateHasChanged();
            }
        }

        /// <summary>
        /// Loads the color-up options for the logo on the currently selected product. The query
        /// uses the material's MaterialNumber rather than the ColorCode argument.
        /// </summary>
        private async Task GetLogoColorUpsAsync(StoredLogo Logo, string ColorCode)
        {
            try
            {
                ColorUpIsLoading = true;
                // PossibleColorUps is set to an empty object before the request, so a failed
                // request leaves an instance with no ColorUps and callers skip the thumbnail step.
                PossibleColorUps = new();
                StateHasChanged();
                // MaterialColorForRender is read directly here, so callers call this only when a
                // material is selected.
                var logoColorUpsHttpResponse = await httpClient.GetAsync("/apis/logo/GetColorUps?LogoNumber=" + Logo.MaterialNumber + "&MaterialColor=" + MaterialColorForRender.MaterialNumber);
                if (logoColorUpsHttpResponse.IsSuccessStatusCode)
                {
                    PossibleColorUps = await logoColorUpsHttpResponse.Content.ReadFromJsonAsync<LogoColorUps>();
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                ColorUpIsLoading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Fetches the logo rendered for a color code and makes it the displayed logo, with the
        /// error flag reporting the outcome.
        /// </summary>
        private async Task GetLogoForRenderAsync(StoredLogo Logo, string ColorCode)
        {
            try
            {
                ErrorOccuredForLogoImage = false;
                LogoImageIsLoading = true;
                // LogoForRender is set before the request, so the card renders with a spinner at
                // once and keeps the new logo even if the image fails.
                LogoForRender = Logo;
                var logoImageHttpResponse = await httpClient.GetAsync("/apis/logo/LogoImage?LogoNumber=" + Logo.MaterialNumber + "&ColorCode=" + ColorCode);
                if (logoImageHttpResponse.IsSuccessStatusCode)
                {
                    // On success the bytes are wrapped into a PNG data URI for both the side panel
                    // and the canvas.
                    LogoImageBase64 = "data:image/png;base64, " + Convert.ToBase64String((logoImageHttpResponse.Content.ReadAsStream() as MemoryStream).ToArray());
                }
                else
                {
                    // A failed status and a thrown exception both set the flag. The old
                    // LogoImageBase64 is not cleared, but the error text hides it in the side
                    // panel.
                    ErrorOccuredForLogoImage = true;
                }
            }
            catch (Exception)
            {
                ErrorOccuredForLogoImage = true;
            }
            finally
            {
                LogoImageIsLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Keeps only digit characters. For example, "000000-Custom" becomes "000000", and a value
        /// with no digits becomes an empty string.
        /// </summary>
        private string RemoveLetters(string materialNumber)
        {
            return (new string(materialNumber.Where(c => char.IsDigit(c)).ToArray()));
        }

        /// <summary>
        /// Resets the page to its initial, nothing-selected state when StyleSelect asks for it. It
        /// also clears the canvas, which needs the canvas reference captured during an earlier
        /// render.
        /// </summary>
        private void ClearForm()
        {
            LogoForRender = null!;
            LogoImageBase64 = null!;
            MaterialColorForRender = null!;
            MaterialFamily = null!;
            PossibleColorUps = null!;
            // Null is used here rather than an empty list. With LogoForRender also null, the logo
            // card does not render, so the null list is not reached.
            LogoColorUpThumbnails = null!;
            ColorUpThumbnailIsLoading = false;
            ColorUpIsLoading = false;
            LogoImageIsLoading = false;
            colorUpsDropdownVisible = true;
            materialColorsDropdownVisible = true;
            canvas.ClearForm();
            StateHasChanged();
        }
        /// <summary>
        /// Handler for the app state's account-change event. It also runs from OnAfterRenderAsync
        /// while no account has been loaded yet.
        /// </summary>
        private void SetUserAccount()
        {
            UserAccount = appState.CustomerAccountState.GetCurrentCustomerAccount();
            AccountId = appState.CustomerAccountState.AccountID;
            StateHasChanged();
        }

        /// <summary>
        /// Subscribes to account changes, takes the current account id, and imports this page's
        /// JavaScript module; the subscription and module are released in DisposeAsync.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // SetUserAccount stays attached to the shared app state until DisposeAsync removes it,
            // so the unsubscribe there must stay matched with this line.
            appState.CustomerAccountState.OnCustomerAccountChanged += SetUserAccount;
            AccountId = appState.CustomerAccountState.AccountID;
            _logoDropModule = await this.JSRuntime.InvokeAsync<IJSObjectReference>("import", "./Pages/LogoDrop/LogoDropBase.razor.js");
        }
        protected override async Task OnAfterRenderAsync(bool isFirstRender)
        {
            if (isFirstRender)
            {
                // The style picker reference exists only after the first render, so the route's
                // Material is applied here rather than during initialization.
                if (!string.IsNullOrEmpty(Material))
                {
                    await styleSelect.SetStyleFromParameter(Material);
                }
            }
            await base.OnAfterRenderAsync(isFirstRender);
            // Because SetUserAccount requests a render, this check runs again after each render
            // until an account is found.
            if (UserAccount is null)
            {
                SetUserAccount();
            }
        }
        /// <summary>
        /// Detaches the account-change handler from the shared app state and releases the imported
        /// JavaScript module if the import finished.
        /// </summary>
        async ValueTask IAsyncDisposable.DisposeAsync()
        {
            appState.CustomerAccountState.OnCustomerAccountChanged -= SetUserAccount;
            if (_logoDropModule is not null)
            {
                await _logoDropModule.DisposeAsync();
            }

        }
    }
}
