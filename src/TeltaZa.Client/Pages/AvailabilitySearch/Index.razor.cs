/*
 * Renders the availability search page: a collapsible filter panel on the left, search inputs and
 * grouped results on the right, all built by hand into the render tree. On initialization it
 * checks an authenticated user against a sales-representative policy, then loads the color, SAP
 * category and size segment lists one after another, each defaulting the form's selection to its
 * first entry. Every filter control writes straight into the shared SearchForm, which SearchAsync
 * posts as JSON; the returned AvailabilityResult is split into Basics and Classics sections
 * grouped by a material-code prefix. Loading and error flags on the component decide whether
 * spinners, an error line or the tables are drawn.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Blazored.LocalStorage;
using TeltaZa.Client.Pages.AvailabilitySearch.BasicsDisplay;
using TeltaZa.Client.Pages.AvailabilitySearch.ClassicsDisplay;
using TeltaZa.Shared.Models.AvailabilitySearch;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FeatureManagement;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using TeltaZa.Client.Pages.AvailabilitySearch.Input;
using TeltaZa.Client.Shared;
using System.Security.Claims;
using TeltaZa.Shared.Authorization;
using System.ComponentModel;
using System.Web;

namespace TeltaZa.Client.Pages.AvailabilitySearch;

[Layout(typeof(AuthenticatedLayout))]
[Route("/ao")]
public class Index : ComponentBase
{
    /// <summary>
    /// Bare attribute added to every element this component opens, so the scoped stylesheet's
    /// selectors match them; the same token is also written inline in each AddMarkupContent string,
    /// and the two must stay identical.
    /// </summary>
    private const string CssScope = "b-6ckq8wkrvh";

    [Inject]
    private NavigationManager navigationManager { get; set; } = null!;

    [Inject]
    private IAuthorizationService authService { get; set; } = null!;

    /// <summary>
    /// Read once in OnInitializedAsync to get the current user for the policy check.
    /// </summary>
    [Inject]
    private AuthenticationStateProvider _authState { get; set; } = null!;

    /// <summary>
    /// Used for every call to the /api/ao endpoints; the relative paths resolve against the
    /// client's base address.
    /// </summary>
    [Inject]
    private HttpClient httpClient { get; set; } = null!;

    /// <summary>
    /// Radio choice that SetPricing maps to one of the two country codes stored in Form.Country.
    /// </summary>
    private enum Pricing
    {
        US,
        CA
    }
    /// <summary>
    /// Consumed only by SetGroupBy, which turns one choice into the two mutually exclusive
    /// GroupByPlant and GroupByStatus flags.
    /// </summary>
    private enum GroupBy
    {
        Status,
        Plant
    }

    /// <summary>
    /// Set when a search fails by status code or exception; while true and not loading, the results
    /// area shows an error line instead of the tables, even if Availability still holds an earlier
    /// result.
    /// </summary>
    private bool SearchErrorHasOccured { get; set; } = false;
    /// <summary>
    /// Class of the filter body and driver of the collapse button's look; any value containing
    /// "show" counts as expanded. The starting value also contains "show", so the first toggle
    /// collapses the panel.
    /// </summary>
    private string collapseClass { get; set; } = "filters-unanimated-show";
    /// <summary>
    /// Single model shared by the EditForm, every filter binding and the search POST body.
    /// </summary>
    private SearchForm Form { get; set; } = new();

    // Dropdown lists
    private List<Color> BaseColors { get; set; } = new();
    /// <summary>
    /// Each loading flag is true for the duration of its fetch; while true, the matching dropdown
    /// is replaced by a spinner.
    /// </summary>
    private bool ColorsAreLoading { get; set; } = false;
    private List<SAPCategory> SAPCategories { get; set; } = new();
    private bool SAPCategoriesAreLoading { get; set; } = false;
    private List<SizeSegment> SizeSegments { get; set; } = new();
    private bool SizeSegmentsAreLoading { get; set; } = false;

    // Availability Data
    private bool AvailabilityIsLoading { get; set; } = false;
    /// <summary>
    /// Null until the first successful search; a failed search leaves the previous value in place.
    /// </summary>
    private AvailabilityResult? Availability { get; set; }
    /// <summary>
    /// Spinner caption echoing the search terms. Example: MaterialNumber "123" with an empty
    /// Description gives "Loading styles like '123'"; both null or "" gives plain "Loading styles".
    /// </summary>
    private string LoadingText
    {
        get
        {
            if(!string.IsNullOrEmpty(Form.MaterialNumber) && !string.IsNullOrEmpty(Form.Description))
            {
                return $"Loading styles like '{Form.MaterialNumber}' and '{Form.Description}'";
            }
            else if (!string.IsNullOrEmpty(Form.MaterialNumber))
            {
                return $"Loading styles like '{Form.MaterialNumber}'";
            }
            else if(!string.IsNullOrEmpty(Form.Description))
            {
                return $"Loading styles like '{Form.Description}'";
            }
            else
            {
                return "Loading styles";
            }
        }
    }

    /// <summary>
    /// Sets the document title and wraps all content in an EditForm over Form. The EditContext
    /// handed to ChildContent is ignored, since BuildFormContent reads Form directly. Sequence
    /// numbers here and in BuildFormContent are fixed per source position so the renderer's diff
    /// can match frames between renders; reusing or reordering them would corrupt updates.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DocumentTitle>(0);
        builder.AddAttribute(1, "Title", "Northwind Availability");
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\n\n");
        builder.OpenComponent<EditForm>(3);
        builder.AddAttribute(4, "Model", (object)Form);
        builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => content => BuildFormContent(content)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits the two-column layout: filter panel and collapse button on the left, search inputs and
    /// results on the right. Open and close calls must balance exactly; each CloseElement pairs
    /// with the most recent unclosed OpenElement.
    /// </summary>
    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex mt-3");
        builder.AddAttribute(8, CssScope);

        // Filters panel
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "id", "Filters");
        builder.AddAttribute(11, "class", "d-flex flex-lg-row flex-column");
        builder.AddAttribute(12, CssScope);

        builder.OpenElement(13, "div");
        // Concatenating collapseClass here lets ToggleCollapseState collapse, hide or show this
        // body by changing one field.
        builder.AddAttribute(14, "class", "filters-body " + collapseClass + " mt-2");
        builder.AddAttribute(15, CssScope);

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "id", "scrollable-content");
        builder.AddAttribute(18, "class", "pe-1");
        builder.AddAttribute(19, CssScope);

        // Show / Include
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "row mb-3");
        builder.AddAttribute(22, CssScope);

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "col-md-6");
        builder.AddAttribute(25, CssScope);
        builder.AddMarkupContent(26, "<h6 class=\"fw-bold\" b-6ckq8wkrvh>Show</h6>\n<hr class=\"mt-0\" b-6ckq8wkrvh>\n");
        // AddCheckbox opens a region, so each call uses only its starting sequence in this method;
        // those start values must not collide with the literal sequence numbers around them.
        AddCheckbox(builder, 27, "show-renton-checkbox", Form.ShowRenton, value => Form.ShowRenton = value, "Renton");
        AddCheckbox(builder, 35, "show-hebron-checkbox", Form.ShowHebron, value => Form.ShowHebron = value, "Hebron");
        AddCheckbox(builder, 43, "show-toronto-checkbox", Form.ShowToronto, value => Form.ShowToronto = value, "Toronto");
        AddCheckbox(builder, 51, "show-futures-checkbox", Form.ShowFutures, value => Form.ShowFutures = value, "Futures");
        builder.CloseElement();

        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "col-md-6");
        builder.AddAttribute(61, CssScope);
        builder.AddMarkupContent(62, "<h6 class=\"fw-bold\" b-6ckq8wkrvh>Include</h6>\n<hr class=\"mt-0\" b-6ckq8wkrvh>\n");
        AddCheckbox(builder, 63, "include-core-checkbox", Form.IncludeCore, value => Form.IncludeCore = value, "Core");
        AddCheckbox(builder, 71, "include-fashion-checkbox", Form.IncludeFashion, value => Form.IncludeFashion = value, "Fashion");
        builder.CloseElement();
        builder.CloseElement();

        // Pricing
        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "row mb-3");
        builder.AddAttribute(81, CssScope);

        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "col-md-6");
        builder.AddAttribute(84, CssScope);
        builder.AddMarkupContent(85, "<h6 class=\"fw-bold\" b-6ckq8wkrvh>Pricing</h6>\n<hr class=\"mt-0\" b-6ckq8wkrvh>\n");
        AddCheckbox(builder, 86, "expand-pricing-checkbox", Form.ExpandPriceRows, value => Form.ExpandPriceRows = value, "Expand Pricing");
        AddCheckbox(builder, 94, "discounted-checkbox", Form.ShowDiscount, value => Form.ShowDiscount = value, "Discounted");
        AddCheckbox(builder, 102, "non-discounted-checkbox", Form.ShowNonDiscount, value => Form.ShowNonDiscount = value, "Non-Discounted");

        builder.OpenElement(110, "div");
        builder.AddAttribute(111, "class", "form-check");
        builder.AddAttribute(112, CssScope);
        builder.OpenElement(113, "input");
        builder.AddAttribute(114, "class", "form-check-input");
        builder.AddAttribute(115, "type", "radio");
        builder.AddAttribute(116, "name", "country-pricing");
        builder.AddAttribute(117, "id", "us-pricing-radio");
        // Checked state is derived from Form.Country on every render, so the radios always reflect
        // what SetPricing last stored; the shared name "country-pricing" lets the browser keep
        // only one selected.
        builder.AddAttribute(118, "checked", Form.Country == "US");
        // The change arguments are discarded; the fixed enum value decides the country.
        builder.AddAttribute(119, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => SetPricing(Pricing.US)));
        builder.AddAttribute(120, CssScope);
        builder.CloseElement();
        builder.AddMarkupContent(122, "<label class=\"form-check-label\" for=\"us-pricing-radio\" b-6ckq8wkrvh><small b-6ckq8wkrvh>US Pricing</small></label>");
        builder.CloseElement();

        builder.OpenElement(124, "div");
        builder.AddAttribute(125, "class", "form-check");
        builder.AddAttribute(126, CssScope);
        builder.OpenElement(127, "input");
        builder.AddAttribute(128, "class", "form-check-input");
        builder.AddAttribute(129, "type", "radio");
        builder.AddAttribute(130, "name", "country-pricing");
        builder.AddAttribute(131, "id", "canada-pricing-radio");
        builder.AddAttribute(132, "checked", Form.Country == "CA");
        builder.AddAttribute(133, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => SetPricing(Pricing.CA)));
        builder.AddAttribute(134, CssScope);
        builder.CloseElement();
        builder.AddMarkupContent(136, "<label class=\"form-check-label\" for=\"canada-pricing-radio\" b-6ckq8wkrvh><small b-6ckq8wkrvh>CA Pricing</small></label>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Colors
        builder.OpenElement(138, "div");
        builder.AddAttribute(139, "class", "row mb-3");
        builder.AddAttribute(140, CssScope);

        builder.OpenElement(141, "div");
        builder.AddAttribute(142, "class", "col-md-12");
        builder.AddAttribute(143, CssScope);
        builder.AddMarkupContent(144, "<h6 class=\"fw-bold\" b-6ckq8wkrvh>Colors</h6>\n<hr class=\"mt-0\" b-6ckq8wkrvh>");
        // While the color list is being fetched a spinner takes the dropdown's place, so the
        // dropdown never renders against a half-loaded list.
        if (ColorsAreLoading)
        {
            builder.OpenComponent<LoadingSpinner>(145);
            builder.AddAttribute(146, "Text", "Loading Colors");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<Dropdown<Color>>(147);
            builder.AddAttribute(148, "Title", "Base Color");
            builder.AddAttribute(149, "Options", (object)BaseColors);
            builder.AddAttribute(150, "SelectedOption", (object?)Form.Color);
            // Selecting a base color stores the chosen Color object on the form; the initial
            // selection comes from SetColorsAsync.
            builder.AddAttribute(151, "SelectedOptionChanged", EventCallback.Factory.Create<Color>(this, value => Form.Color = value));
            builder.CloseComponent();
        }

        builder.OpenElement(152, "div");
        builder.AddAttribute(153, "class", "my-3");
        builder.AddAttribute(154, CssScope);
        builder.AddMarkupContent(155, "<label for=\"color-name-input\" class=\"form-label mb-0\" b-6ckq8wkrvh>Color Name</label>\n");
        builder.OpenElement(156, "input");
        builder.AddAttribute(157, "type", "text");
        builder.AddAttribute(158, "class", "form-control form-control-sm");
        builder.AddAttribute(159, "id", "color-name-input");
        builder.AddAttribute(160, "placeholder", "Black");
        builder.AddAttribute(161, "value", BindConverter.FormatValue(Form.ColorName));
        // CreateBinder with SetUpdatesAttributeName gives two-way binding on the change event, so
        // Form.ColorName updates when the input commits (blur or Enter), not per keystroke, and
        // the renderer knows the user may change the DOM value.
        builder.AddAttribute(162, "onchange", EventCallback.Factory.CreateBinder(this, value => Form.ColorName = value, Form.ColorName));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(163, CssScope);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(165, "div");
        builder.AddAttribute(166, "class", "mb-3");
        builder.AddAttribute(167, CssScope);
        builder.AddMarkupContent(168, "<label for=\"color-code-input\" class=\"form-label mb-0\" b-6ckq8wkrvh>Color Code</label>\n");
        builder.OpenElement(169, "input");
        builder.AddAttribute(170, "type", "text");
        builder.AddAttribute(171, "class", "form-control form-control-sm");
        builder.AddAttribute(172, "id", "color-code-input");
        builder.AddAttribute(173, "placeholder", "BL");
        builder.AddAttribute(174, "value", BindConverter.FormatValue(Form.ColorCode));
        builder.AddAttribute(175, "onchange", EventCallback.Factory.CreateBinder(this, value => Form.ColorCode = value, Form.ColorCode));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(176, CssScope);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(178, "div");
        builder.AddAttribute(179, "class", "row");
        builder.AddAttribute(180, CssScope);
        builder.OpenElement(181, "div");
        builder.AddAttribute(182, "class", "col-md-6");
        builder.AddAttribute(183, CssScope);
        AddCheckbox(builder, 184, "light-shade-checkbox", Form.Light, value => Form.Light = value, "Light Shade");
        builder.CloseElement();
        builder.OpenElement(192, "div");
        builder.AddAttribute(193, "class", "col-md-6");
        builder.AddAttribute(194, CssScope);
        AddCheckbox(builder, 195, "dark-shade-checkbox", Form.Dark, value => Form.Dark = value, "Dark Shade");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Category
        builder.OpenElement(203, "div");
        builder.AddAttribute(204, "class", "row");
        builder.AddAttribute(205, CssScope);

        builder.OpenElement(206, "div");
        builder.AddAttribute(207, "class", "col-md-12");
        builder.AddAttribute(208, CssScope);
        builder.AddMarkupContent(209, "<h6 class=\"fw-bold\" b-6ckq8wkrvh>Category</h6>\n<hr class=\"mt-0\" b-6ckq8wkrvh>");
        // Categories and size segments have separate flags, so either dropdown can appear while
        // the other is still loading.
        if (SAPCategoriesAreLoading)
        {
            builder.OpenComponent<LoadingSpinner>(210);
            builder.AddAttribute(211, "Text", "Loading SAP Categories");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<Dropdown<SAPCategory>>(212);
            builder.AddAttribute(213, "Title", "SAP Category");
            builder.AddAttribute(214, "Options", (object)SAPCategories);
            builder.AddAttribute(215, "SelectedOption", (object?)Form.SAPCategory);
            builder.AddAttribute(216, "SelectedOptionChanged", EventCallback.Factory.Create<SAPCategory>(this, value => Form.SAPCategory = value));
            builder.CloseComponent();
        }
        if (SizeSegmentsAreLoading)
        {
            builder.OpenComponent<LoadingSpinner>(217);
            builder.AddAttribute(218, "Text", "Loading Size Segments");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<Dropdown<SizeSegment>>(219);
            builder.AddAttribute(220, "Title", "Size Segment");
            builder.AddAttribute(221, "Options", (object)SizeSegments);
            builder.AddAttribute(222, "SelectedOption", (object?)Form.SizeSegment);
            builder.AddAttribute(223, "SelectedOptionChanged", EventCallback.Factory.Create<SizeSegment>(this, value => Form.SizeSegment = value));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Collapse button
        builder.OpenElement(225, "div");
        builder.AddAttribute(226, "class", "position-relative");
        builder.AddAttribute(227, CssScope);
        builder.OpenElement(228, "button");
        // type=button keeps this click from submitting the surrounding EditForm.
        builder.AddAttribute(229, "type", "button");
        // Arrow style follows collapseClass: "filters-collapsed" and "filters-collapsed d-none"
        // lack "show" and read as collapsed, while "filters-show" and the starting class read as
        // expanded.
        builder.AddAttribute(230, "class", "collapse-btn " + (collapseClass.Contains("show") ? "collapse-btn-show" : "collapse-btn-collapsed"));
        builder.AddAttribute(231, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleCollapseState()));
        builder.AddAttribute(232, CssScope);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Search bar and results
        builder.OpenElement(234, "div");
        builder.AddAttribute(235, "class", "ms-3");
        builder.AddAttribute(236, "style", "flex: 1 1 auto");
        builder.AddAttribute(237, CssScope);

        builder.OpenElement(238, "div");
        builder.AddAttribute(239, "class", "row mb-3");
        builder.AddAttribute(240, CssScope);

        builder.OpenElement(241, "div");
        builder.AddAttribute(242, "class", "col-md-4");
        builder.AddAttribute(243, CssScope);
        builder.AddMarkupContent(244, "<label for=\"material-number-input\" class=\"form-label mb-0\" b-6ckq8wkrvh>Style Number</label>\n");
        builder.OpenElement(245, "input");
        builder.AddAttribute(246, "type", "text");
        builder.AddAttribute(247, "class", "form-control form-control-sm");
        builder.AddAttribute(248, "id", "material-number-input");
        builder.AddAttribute(249, "value", BindConverter.FormatValue(Form.MaterialNumber));
        builder.AddAttribute(250, "onchange", EventCallback.Factory.CreateBinder(this, value => Form.MaterialNumber = value, Form.MaterialNumber));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(251, CssScope);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(253, "div");
        builder.AddAttribute(254, "class", "col-md-4");
        builder.AddAttribute(255, CssScope);
        builder.AddMarkupContent(256, "<label for=\"material-description-input\" class=\"form-label mb-0\" b-6ckq8wkrvh>Style Name</label>\n");
        builder.OpenElement(257, "input");
        builder.AddAttribute(258, "type", "text");
        builder.AddAttribute(259, "class", "form-control form-control-sm");
        builder.AddAttribute(260, "id", "material-description-input");
        builder.AddAttribute(261, "value", BindConverter.FormatValue(Form.Description));
        builder.AddAttribute(262, "onchange", EventCallback.Factory.CreateBinder(this, value => Form.Description = value, Form.Description));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(263, CssScope);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(265, "div");
        builder.AddAttribute(266, "class", "col-md-2 pt-4");
        builder.AddAttribute(267, CssScope);
        AddCheckbox(builder, 268, "total-rows-checkbox", Form.ShowTotalRows, value => Form.ShowTotalRows = value, "Show Total Rows");
        builder.CloseElement();

        builder.OpenElement(276, "div");
        builder.AddAttribute(277, "class", "col-md-2 pt-4");
        builder.AddAttribute(278, CssScope);
        builder.OpenElement(279, "button");
        // SearchAsync returns a Task, so the event system re-renders when it first yields, showing
        // the spinner set at its start during the request.
        builder.AddAttribute(280, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchAsync));
        builder.AddAttribute(281, "class", "btn btn-primary search-btn");
        builder.AddAttribute(282, CssScope);
        builder.AddContent(283, "Search");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(285, "div");
        builder.AddAttribute(286, "class", "row");
        builder.AddAttribute(287, CssScope);
        // Loading takes precedence over the error, and results are drawn only when neither flag is
        // set.
        if (AvailabilityIsLoading)
        {
            builder.OpenComponent<LoadingSpinner>(288);
            builder.AddAttribute(289, "Text", LoadingText);
            builder.CloseComponent();
        }
        else if (SearchErrorHasOccured)
        {
            builder.AddMarkupContent(290, "<div class=\"text-center text-danger\" b-6ckq8wkrvh>An error has occured. Please try again in a moment.</div>");
        }
        else
        {
            // Computed once per render and passed to every table. Tracing: Country "US" with
            // ShowToronto false gives "0010"; Country "CA", or "US" with ShowToronto true, gives
            // "1010".
            var salesOrg = Form.Country != "US" || Form.ShowToronto ? "1010" : "0010";

            // Basics
            builder.OpenElement(291, "div");
            builder.AddAttribute(292, "class", "p-0");
            builder.AddAttribute(293, CssScope);
            // With no result or an empty Basics list, only the empty wrapper div is drawn.
            if (Availability is not null && Availability.Basics.Any())
            {
                // Basics rows are grouped by the first seven characters of the material code, and
                // the header appends "0" to that key. For material "123456789" the key is
                // "1234567" and the header reads "12345670 - " plus the first row's description.
                // Groups keep the order in which their keys first appear.
                foreach (var styleGroup in Availability.Basics.GroupBy(x => x.Material.Material.Substring(0, 7)))
                {
                    builder.OpenElement(294, "div");
                    builder.AddAttribute(295, "class", "position-relative");
                    builder.AddAttribute(296, CssScope);
                    builder.OpenElement(297, "div");
                    builder.AddAttribute(298, "class", "style-group-header row bg-primary text-white text-center fw-bold font-monospace d-flex flex-column sticky-top py-1 mb-1");
                    builder.AddAttribute(299, CssScope);
                    builder.OpenElement(300, "div");
                    builder.AddAttribute(301, CssScope);
                    builder.AddContent(302, styleGroup.Key + "0 - " + styleGroup.First().Material.MaterialDescription);
                    builder.CloseElement();
                    builder.CloseElement();
                    foreach (var data in styleGroup)
                    {
                        builder.OpenElement(303, "div");
                        // Each row's wrapper carries the full material code as its DOM id.
                        builder.AddAttribute(304, "id", data.Material.Material);
                        builder.AddAttribute(305, CssScope);
                        builder.OpenComponent<BasicsDisplayTable>(306);
                        builder.AddAttribute(307, "MaterialData", (object)data);
                        // Every Basics table receives the whole BasicsPricing set rather than a
                        // per-material slice.
                        builder.AddAttribute(308, "StylePricing", (object)Availability.BasicsPricing);
                        builder.AddAttribute(309, "ShowRenton", Form.ShowRenton);
                        builder.AddAttribute(310, "ShowHebron", Form.ShowHebron);
                        builder.AddAttribute(311, "ShowToronto", Form.ShowToronto);
                        builder.AddAttribute(312, "ShowTotalRows", Form.ShowTotalRows);
                        builder.AddAttribute(313, "SalesOrg", salesOrg);
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            // Classics
            builder.OpenElement(314, "div");
            builder.AddAttribute(315, "class", "p-0");
            builder.AddAttribute(316, CssScope);
            if (Availability is not null && Availability.Classics.Any())
            {
                // Classics use an eight-character key shown unchanged: "123456789" groups under
                // "12345678" with no suffix.
                foreach (var styleGroup in Availability.Classics.GroupBy(x => x.Material.Material.Substring(0, 8)))
                {
                    builder.OpenElement(318, "div");
                    builder.AddAttribute(319, "class", "position-relative");
                    builder.AddAttribute(320, CssScope);
                    builder.OpenElement(321, "div");
                    builder.AddAttribute(322, "class", "style-group-header row bg-primary text-white text-center fw-bold font-monospace d-flex flex-column sticky-top py-1 mb-1");
                    // Overrides the top offset of sticky-top, so these headers stick 117px below
                    // the top edge instead of at it.
                    builder.AddAttribute(323, "style", "top:117px;");
                    builder.AddAttribute(324, CssScope);
                    builder.OpenElement(325, "div");
                    builder.AddAttribute(326, CssScope);
                    builder.AddContent(327, styleGroup.Key + " - " + styleGroup.First().Material.MaterialDescription);
                    builder.CloseElement();
                    builder.CloseElement();
                    foreach (var data in styleGroup)
                    {
                        builder.OpenElement(328, "div");
                        builder.AddAttribute(329, "id", data.Material.Material);
                        builder.AddAttribute(330, CssScope);
                        builder.OpenComponent<ClassicsDisplayTable>(331);
                        builder.AddAttribute(332, "MaterialData", (object)data);
                        // Classics tables receive the result's GroupPricing, not BasicsPricing.
                        builder.AddAttribute(333, "StylePricing", (object)Availability.GroupPricing);
                        builder.AddAttribute(334, "ShowRenton", Form.ShowRenton);
                        builder.AddAttribute(335, "ShowHebron", Form.ShowHebron);
                        builder.AddAttribute(336, "ShowToronto", Form.ShowToronto);
                        builder.AddAttribute(337, "ShowTotalRows", Form.ShowTotalRows);
                        builder.AddAttribute(338, "SalesOrg", salesOrg);
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the shared Checkbox inside its own region, so sequences 0 to 5 here are local and
    /// never clash with the caller's numbering; only the region's sequence must be unique in the
    /// caller. The label text goes in as ChildContent, and wrapping setValue in an EventCallback
    /// bound to this component makes each change re-render the page.
    /// </summary>
    private void AddCheckbox(RenderTreeBuilder builder, int sequence, string id, bool value, Action<bool> setValue, string label)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<Checkbox>(0);
        builder.AddAttribute(1, "Id", id);
        builder.AddAttribute(2, "Class", "");
        builder.AddAttribute(3, "Value", value);
        builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, label)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Collapsing takes two steps: switch to "filters-collapsed" and render, then after 350 ms
    /// append " d-none" so the panel leaves the layout. Expanding sets "filters-show" in one step.
    /// The final StateHasChanged renders the outcome of either branch.
    /// </summary>
    private async Task ToggleCollapseState()
    {
        if (collapseClass.Contains("show"))
        {
            collapseClass = "filters-collapsed";
            StateHasChanged();

            await Task.Delay(350);
            collapseClass += " d-none";
        }
        else
        {
            collapseClass = "filters-show";
        }
        StateHasChanged();
    }

    /// <summary>
    /// Maps the enum to the country code kept on the form; the radios' checked state and the
    /// salesOrg choice both read this value back.
    /// </summary>
    private async Task SetPricing(Pricing CountryPricing)
    {
        Form.Country = CountryPricing switch
        {
            Pricing.US => "US",
            Pricing.CA => "CA",
        };
    }

    /// <summary>
    /// Sets exactly one flag true: Plant yields GroupByPlant true and GroupByStatus false, and
    /// Status the reverse.
    /// </summary>
    private async Task SetGroupBy(GroupBy GroupedBy)
    {
        Form.GroupByPlant = Index.GroupBy.Plant == GroupedBy;
        Form.GroupByStatus = Index.GroupBy.Status == GroupedBy;
    }

    /// <summary>
    /// Posts the whole form as JSON to the availability endpoint, clearing the error flag before
    /// each attempt. A non-success status or any exception, network or JSON, sets the error flag
    /// and keeps the old Availability; only a successful response replaces it, and a JSON null body
    /// sets it to null. The finally block always clears the loading flag and re-renders.
    /// </summary>
    private async Task SearchAsync()
    {
        try
        {
            AvailabilityIsLoading = true;
            SearchErrorHasOccured = false;

            var response = await httpClient.PostAsJsonAsync("/api/ao/Availability", Form);

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<AvailabilityResult?>();
                Availability = result;
            }
            else
            {
                SearchErrorHasOccured = true;
            }
        }
        catch (Exception)
        {
            SearchErrorHasOccured = true;
        }
        finally
        {
            AvailabilityIsLoading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Fetches the base colors; a non-success status or an exception leaves BaseColors unchanged,
    /// empty on first load. The finally block then resets Form.Color to the first entry, or to null
    /// when the list is empty; the ?. also covers BaseColors becoming null from a JSON null body.
    /// </summary>
    private async Task SetColorsAsync()
    {
        try
        {
            ColorsAreLoading = true;
            var response = await httpClient.GetAsync("/api/ao/Colors");

            if (response.IsSuccessStatusCode)
            {
                var colorsJson = await response.Content.ReadFromJsonAsync<List<Color>>();
                BaseColors = colorsJson!;
            }
        }
        catch (Exception)
        {

        }
        finally
        {
            Form.Color = BaseColors?.FirstOrDefault() ?? null;
            ColorsAreLoading = false;
        }
    }

    /// <summary>
    /// Same pattern as SetColorsAsync for SAP categories, but it renders first so its spinner shows
    /// while the request is pending, then defaults Form.SAPCategory to the first entry or null.
    /// </summary>
    private async Task SetSAPCategoriesAsync()
    {
        try
        {
            SAPCategoriesAreLoading = true;
            StateHasChanged();

            var response = await httpClient.GetAsync("/api/ao/SAPCategories");

            if (response.IsSuccessStatusCode)
            {
                var sapCategoriesJson = await response.Content.ReadFromJsonAsync<List<SAPCategory>>();
                SAPCategories = sapCategoriesJson!;
            }
        }
        catch (Exception)
        {

        }
        finally
        {
            Form.SAPCategory = SAPCategories?.FirstOrDefault() ?? null;
            SAPCategoriesAreLoading = false;
        }
    }

    /// <summary>
    /// Same pattern as SetColorsAsync for size segments, defaulting Form.SizeSegment to the first
    /// entry or null; it does not render before the request.
    /// </summary>
    private async Task SetSizeSegmentsAsync()
    {
        try
        {
            SizeSegmentsAreLoading = true;
            var response = await httpClient.GetAsync("/api/ao/SizeSegments");

            if (response.IsSuccessStatusCode)
            {
                var sizeSegmentsJson = await response.Content.ReadFromJsonAsync<List<SizeSegment>>();
                SizeSegments = sizeSegmentsJson!;
            }
        }
        catch (Exception)
        {

        }
        finally
        {
            Form.SizeSegment = SizeSegments?.FirstOrDefault() ?? null;
            SizeSegmentsAreLoading = false;
        }
    }

    /// <summary>
    /// Runs the policy check before loading lists: an authenticated user failing
    /// "AtLeastSalesRepresentative" is sent to "/" without a full page reload, and an
    /// unauthenticated user is not redirected here. The three lists then load one after another,
    /// not in parallel, and the final StateHasChanged renders them with every loading flag cleared.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // If an authenticated user is not authorized, navigate home
        var user = (await _authState.GetAuthenticationStateAsync()).User;
        if (user.Identity is not null && user.Identity.IsAuthenticated)
        {
            var isAuthorized = await authService.AuthorizedFor(user, "AtLeastSalesRepresentative");
            if (!isAuthorized)
            {
                navigationManager.NavigateTo("/", false, false);
            }
        }

        await SetColorsAsync();
        await SetSAPCategoriesAsync();
        await SetSizeSegmentsAsync();

        StateHasChanged();
    }
}
