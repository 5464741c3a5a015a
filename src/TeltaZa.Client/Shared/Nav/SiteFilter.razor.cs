/*
 * Renders the product filter sidebar and turns the choices made in it into a /products query. On
 * initialization it loads the filter option tree, from local storage or from the server. It then
 * takes a snapshot of the current search parameters from appState.SearchState, and nothing that
 * needs that snapshot renders before it is set. Most controls write straight to the search state,
 * and the snapshot is re-read whenever the state raises OnSearchStateChanged, so the panel shows
 * the shared state rather than a private copy. Event handlers are attached on the first render and
 * detached in DisposeAsync. Child filter components reach this instance through a named cascading
 * value, which lets them register themselves and edit tag IDs.
 */
using TeltaZa.Client.Code;
using TeltaZa.Shared.Models;
using TeltaZa.Shared.Models.Filter;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace TeltaZa.Client.Shared.Nav
{
    /// <summary>
    /// Sidebar filter panel. It renders the filter sections, cascades itself to child filter
    /// components under the name "FilterTree", and sends every filter change to
    /// appState.SearchState. Search() then turns that state into a query string and navigates to
    /// /products.
    /// </summary>
    public class SiteFilter : ComponentBase, IAsyncDisposable
    {
        private String searchText = string.Empty;
        /// <summary>
        /// These lists hold the child components that registered through the internal Add methods.
        /// Within this class they only grow, and ResetAll walks the section and option lists to
        /// clear their active flags.
        /// </summary>
        List<FilterOptionComponent> filterOptionComponents { get; set; } = new List<FilterOptionComponent>();
        List<FilterOptionGroupComponent> filterOptionGroups { get; set; } = new List<FilterOptionGroupComponent>();
        List<FilterComponentSection> filterOptionSections { get; set; } = new List<FilterComponentSection>();
        /// <summary>
        /// Option tree for the sections. It is set by OnInitializedAsync from local storage or by
        /// LoadFilterOptions from the server, and while it is null no filter section renders.
        /// </summary>
        public TeltaZa.Shared.Models.Filter.FilterOptions filterOptions;
        /// <summary>
        /// Builds the whole panel in one pass: the filters-body column with its heading and
        /// scrollable filter area, an Apply button, and a separate row holding the collapse toggle.
        /// The integer passed with each frame is a fixed sequence number that Blazor uses to match
        /// frames between renders, so each must stay unique and unchanged in its place. Everything
        /// between the heading and the Apply button depends on _searchParameters, and the sections
        /// also depend on filterOptions.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "id", "Filters");
            __builder.AddAttribute(2, "class", "d-flex align-items-center flex-lg-row flex-column");
            __builder.AddAttribute(3, "b-754nfscfej");
            __builder.OpenElement(4, "div");
            // The body class joins four parts. For a logged-in account with collapseClass
            // "filters-show" it is "filters-body logged-in filters-show mt-2". After a collapse
            // finishes it is "filters-body logged-in filters-collapsed d-none mt-2", where the
            // d-none added by ToggleState hides the body.
            __builder.AddAttribute(5, "class", "filters-body " + (appState.CustomerAccountState.AccountIsLoggedIn ? "logged-in" : "logged-out") + " " + collapseClass + " mt-2");
            __builder.AddAttribute(6, "b-754nfscfej");
            __builder.AddMarkupContent(7, "<h4 b-754nfscfej>Explore Products</h4>\n\t\t<hr b-754nfscfej>\n\n\t\t");
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "id", "scrollable-content");
            __builder.AddAttribute(10, "class", "pe-1");
            __builder.AddAttribute(11, "b-754nfscfej");
            // _searchParameters stays null until OnInitializedAsync has read it from the search
            // state. A render that happens while initialization is still awaiting storage or the
            // server can therefore show only the heading, the Apply button and the toggle. The
            // price checkboxes, keyword box, Clear All link and every filter section appear on a
            // later render.
            if ((_searchParameters != null))
            {
                __builder.OpenElement(12, "div");
                __builder.AddAttribute(13, "class", "card mb-3");
                __builder.AddAttribute(14, "b-754nfscfej");
                __builder.OpenElement(15, "div");
                __builder.AddAttribute(16, "class", "card-body");
                __builder.AddAttribute(17, "b-754nfscfej");
                __builder.OpenElement(18, "div");
                __builder.AddAttribute(19, "class", "d-flex flex-row align-items-center justify-content-evenly");
                __builder.AddAttribute(20, "b-754nfscfej");
                __builder.OpenElement(21, "label");
                __builder.AddAttribute(22, "class");
                __builder.AddAttribute(23, "b-754nfscfej");
                __builder.OpenElement(24, "input");
                __builder.AddAttribute(25, "checked", _searchParameters.RegularPrice);
                // Each checkbox shows the value held in the _searchParameters snapshot but sends
                // its change to the search state, not to the snapshot. The box reflects the new
                // value only after HandleSearchStateChange reassigns the snapshot and re-renders.
                // The (bool) cast relies on a checkbox change event carrying a boolean value.
                __builder.AddAttribute(26, "onchange", (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                                      appState.SearchState.SetRegularPrice((bool)e.Value);
                                  });
                __builder.AddAttribute(27, "type", "checkbox");
                __builder.AddAttribute(28, "b-754nfscfej");
                __builder.CloseElement();
                __builder.AddMarkupContent(29, " Regular Price\n\t\t\t\t\t\t\t");
                __builder.CloseElement();
                __builder.AddMarkupContent(30, "\n\n\t\t\t\t\t\t\t");
                __builder.OpenElement(31, "label");
                __builder.AddAttribute(32, "class");
                __builder.AddAttribute(33, "b-754nfscfej");
                __builder.OpenElement(34, "input");
                __builder.AddAttribute(35, "checked", _searchParameters.SalesPrice);
                // Works like the Regular Price box but calls SetSalesPrice. The two boxes are
                // independent, so both, either or neither can be checked, and the WHSL rule in the
                // Price section reads both flags.
                __builder.AddAttribute(36, "onchange", (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                                      appState.SearchState.SetSalesPrice((bool)e.Value);
                                  });
                __builder.AddAttribute(37, "type", "checkbox");
                __builder.AddAttribute(38, "b-754nfscfej");
                __builder.CloseElement();
                __builder.AddMarkupContent(39, " On Sale\n\t\t\t\t\t\t\t");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(40, "div");
                __builder.AddAttribute(41, "class", "p-1");
                __builder.AddAttribute(42, "b-754nfscfej");
                __builder.OpenElement(43, "form");
                // Submitting the form, by the Go button or by Enter in the keyword box, calls
                // Search without awaiting it. Search is async void, so control returns to this
                // handler at Search's first await.
                __builder.AddAttribute(44, "onsubmit", (System.Action)(() => {
                              Search();
                          }));
                __builder.AddAttribute(45, "b-754nfscfej");
                __builder.OpenElement(46, "div");
                __builder.AddAttribute(47, "class", "input-group input-group-sm");
                __builder.AddAttribute(48, "b-754nfscfej");
                __builder.OpenElement(49, "input");
                __builder.AddAttribute(50, "type", "text");
                __builder.AddAttribute(51, "class", "form-control");
                __builder.AddAttribute(52, "placeholder", "Search products");
                __builder.AddAttribute(53, "aria-label", "Search keywords");
                __builder.AddAttribute(54, "aria-describedby", "filters-searchbar");
                __builder.AddAttribute(55, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(_searchParameters.Keywords));
                __builder.AddAttribute(56, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => _searchParameters.Keywords = __value, _searchParameters.Keywords));
                __builder.SetUpdatesAttributeName("value");
                __builder.AddAttribute(57, "b-754nfscfej");
                __builder.CloseElement();
                __builder.AddMarkupContent(58, "\n\t\t\t\t\t\t\t");
                __builder.AddMarkupContent(59, "<button class=\"btn btn-primary\" type=\"submit\" id=\"filters-searchbar\" style=\"background-color: var(--cb-blue-1);color: #fff;\" b-754nfscfej>\n\t\t\t\t\t\t\t\tGo\n\t\t\t\t\t\t\t</button>");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(60, "div");
                __builder.AddAttribute(61, "class", "p-1 d-flex justify-content-center");
                __builder.AddAttribute(62, "b-754nfscfej");
                __builder.OpenElement(63, "button");
                __builder.AddAttribute(64, "class", "btn btn-sm btn-link");
                __builder.AddAttribute(65, "onclick", (System.Action)(() => {
                              // Clear All only asks the search state to reset its parameters.
                              // Child active flags are cleared by ResetAll, which runs from
                              // HandleSearchStateChange only while ForceFilterReset is set. The
                              // visual reset of the sections therefore depends on the state
                              // setting that flag.
                              appState.SearchState.ResetSearchParameters();
                          }));
                __builder.AddAttribute(66, "b-754nfscfej");
                __builder.AddContent(67, "Clear All Filters");
                __builder.CloseElement();
                __builder.CloseElement();
                // IsFixed is true, so children receive this component once and never re-render
                // because of it. Children are expected to register themselves through the
                // Add...Component methods, which is what ResetAll relies on.
                __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<SiteFilter>>(68);
                __builder.AddAttribute(69, "Value", this);
                // A named cascading value reaches only parameters that request the same name. Any
                // component that needs this SiteFilter must ask for "FilterTree", and renaming it
                // here without changing the receivers leaves their parameter unset.
                __builder.AddAttribute(70, "Name", "FilterTree");
                __builder.AddAttribute(71, "IsFixed", true);
                __builder.AddAttribute(72, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    // filterOptions is null until OnInitializedAsync or LoadFilterOptions sets it,
                    // and the Fan Shop check below reads FanShop.Count. Every section waits behind
                    // this check, even after the search parameters are ready.
                    if ((filterOptions != null))
                    {
                        __builder2.OpenComponent<TeltaZa.Client.Shared.Nav.FilterComponentSection>(73);
                        __builder2.AddAttribute(74, "SectionTitle", "Availability");
                        __builder2.AddAttribute(75, "IsActive", (System.Func<System.Boolean>)(() => {
                              // The section counts as active when any of these is set: an
                              // availability other than Noset, an AvailableBy date, or a size run
                              // other than 0. Size run 0 is the "Show me all items" choice.
                              if (_searchParameters.Availability == ProductAvailability.Noset)
                              {
                                  if (_searchParameters.AvailableBy == null)
                                  {
                                      // Worked cases: Noset, no date and SizeRun 0 give false.
                                      // Noset, no date and SizeRun 12 give true. Availabile with
                                      // any size run gives true before SizeRun is read.
                                      return _searchParameters.SizeRun != 0;
                                  }
                              }
                              return true;
                          }));
                        __builder2.AddAttribute(76, "SectionContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.OpenElement(77, "div");
                            __builder3.AddAttribute(78, "class", "checkbox mb-2");
                            __builder3.AddAttribute(79, "b-754nfscfej");
                            __builder3.OpenElement(80, "input");
                            __builder3.AddAttribute(81, "id", "filter-available-now");
                            __builder3.AddAttribute(82, "class", "form-check-input");
                            __builder3.AddAttribute(83, "type", "checkbox");
                            // The Available now and Future Availability boxes act as a pair.
                            // Checking one passes its value to SetAvailabilityFilters, which
                            // replaces the stored availability, so after the next snapshot refresh
                            // the other box shows unchecked. Unchecking either box stores Noset.
                            // For example, with Available now checked, ticking Future Availability
                            // stores All and clears any AvailableBy date.
                            __builder3.AddAttribute(84, "checked", _searchParameters.Availability == ProductAvailability.Availabile);
                            __builder3.AddAttribute(85, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async (e) =>
                                  {
                                      if (!(bool)e.Value)
                                          await SetAvailabilityFilters(ProductAvailability.Noset);
                                      else
                                          await SetAvailabilityFilters(ProductAvailability.Availabile);
                                  }));
                            __builder3.AddAttribute(86, "b-754nfscfej");
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(87, "\n\t\t\t\t\t\t\t\t\t");
                            __builder3.AddMarkupContent(88, "<label for=\"filter-available-now\" class=\"form-check-label\" b-754nfscfej>Available now</label>");
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(89, "\n\t\t\t\t\t\t\t\t");
                            __builder3.OpenElement(90, "div");
                            __builder3.AddAttribute(91, "class", "checkbox mb-2");
                            __builder3.AddAttribute(92, "b-754nfscfej");
                            __builder3.OpenElement(93, "input");
                            __builder3.AddAttribute(94, "id", "filter-available-all");
                            __builder3.AddAttribute(95, "class", "form-check-input");
                            __builder3.AddAttribute(96, "type", "checkbox");
                            __builder3.AddAttribute(97, "checked", _searchParameters.Availability == ProductAvailability.All);
                            __builder3.AddAttribute(98, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async (e) =>
                                  {
                                      if (!(bool)e.Value)
                                          await SetAvailabilityFilters(ProductAvailability.Noset);
                                      else
                                          await SetAvailabilityFilters(ProductAvailability.All);
                                  }));
                            __builder3.AddAttribute(99, "b-754nfscfej");
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(100, "\n\t\t\t\t\t\t\t\t\t");
                            __builder3.AddMarkupContent(101, "<label for=\"filter-available-all\" class=\"form-check-label\" b-754nfscfej>Future Availability</label>");
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(102, "\n\t\t\t\t\t\t\t\t");
                            __builder3.OpenElement(103, "div");
                            __builder3.AddAttribute(104, "class", "mb-2");
                            __builder3.AddAttribute(105, "b-754nfscfej");
                            __builder3.AddMarkupContent(106, "<label for=\"txtAvailBy\" b-754nfscfej>Available by</label>\n\t\t\t\t\t\t\t\t\t");
                            __builder3.OpenElement(107, "input");
                            __builder3.AddAttribute(108, "class", "form-control");
                            __builder3.AddAttribute(109, "type", "date");
                            // HTML date inputs exchange values as yyyy-MM-dd whatever the user's
                            // locale. The same format and invariant culture are used here to fill
                            // the box and, in the binder below, to parse the value back before the
                            // AvailableBy setter runs.
                            __builder3.AddAttribute(110, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(AvailableBy, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
                            __builder3.AddAttribute(111, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => AvailableBy = __value, AvailableBy, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
                            __builder3.SetUpdatesAttributeName("value");
                            __builder3.AddAttribute(112, "b-754nfscfej");
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(113, "\n\t\t\t\t\t\t\t\t");
                            __builder3.OpenElement(114, "div");
                            __builder3.AddAttribute(115, "class", "mb-2");
                            __builder3.AddAttribute(116, "b-754nfscfej");
                            __builder3.AddMarkupContent(117, "<label b-754nfscfej>Size Run Availability</label>\n\t\t\t\t\t\t\t\t\t");
                            __builder3.OpenElement(118, "select");
                            __builder3.AddAttribute(119, "required");
                            __builder3.AddAttribute(120, "class", "form-control");
                            __builder3.AddAttribute(121, "value", _searchParameters.SizeRun);
                            __builder3.AddAttribute(122, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (e) => {
                                                  // The option values come from the integer keys of
                                                  // SizeRuns, so int.Parse gets back one of 0, 12, 50
                                                  // or 150.
                                                  appState.SearchState.SetSizeRun(int.Parse((string)e.Value));
                                              }));
                            __builder3.AddAttribute(123, "b-754nfscfej");
                            // One option is written per SizeRuns entry, with the integer key as
                            // the option value and the text as its label. Adding a threshold means
                            // adding an entry to SizeRuns, and the select handler parses whichever
                            // key comes back.
                            foreach (var size in SizeRuns)
                            {
                                __builder3.OpenElement(124, "option");
                                __builder3.AddAttribute(125, "value", size.Key);
                                __builder3.AddAttribute(126, "b-754nfscfej");
                                __builder3.AddContent(127, size.Value);
                                __builder3.CloseElement();
                            }
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }));
                        __builder2.CloseComponent();
                        // The My Shop section holds only a link to /myrecentitems and is added
                        // only when the account is logged in. Unlike Availability, Price and
                        // Warehouse Location, it is given no IsActive function.
                        if (appState.CustomerAccountState.AccountIsLoggedIn)
                        {
                            __builder2.OpenComponent<TeltaZa.Client.Shared.Nav.FilterComponentSection>(128);
                            __builder2.AddAttribute(129, "SectionTitle", "My Shop");
                            __builder2.AddAttribute(130, "SectionContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                                __builder3.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(131);
                                __builder3.AddAttribute(132, "class", "nav-link");
                                __builder3.AddAttribute(133, "href", $"/myrecentitems");
                                __builder3.AddAttribute(134, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                                    __builder4.AddContent(135, "My Items");
                                }));
                                __builder3.CloseComponent();
                            }));
                            __builder2.CloseComponent();
                        }
                        // Fan Shop is shown only when there are entries, wrapped in AuthorizeView
                        // so only authenticated users see it. Its group checkbox is disabled.
                        if (filterOptions.FanShop.Count > 0)
                        {
                            __builder2.OpenComponent<Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(136);
                            __builder2.AddAttribute(137, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => {
                                return (__builder3) =>
                                {
                                    __builder3.OpenComponent<TeltaZa.Client.Shared.Nav.FilterOptionGroupComponent>(138);
                                    __builder3.AddAttribute(139, "SectionTitle", "Fan Shop");
                                    __builder3.AddAttribute(140, "filterOptions", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<TeltaZa.Shared.Models.Filter.FilterOption>>(filterOptions.FanShop));
                                    __builder3.AddAttribute(141, "groupDisableCheckbox", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                                    __builder3.CloseComponent();
                                };
                            }));
                            __builder2.CloseComponent();
                        }
                        // Each option group gets one list from filterOptions: Brands here,
                        // SizeSegment, Styles, Colors and Occasions below, and FanShop above. None
                        // of the groups is passed an IsActive function from here.
                        __builder2.OpenComponent<TeltaZa.Client.Shared.Nav.FilterOptionGroupComponent>(142);
                        __builder2.AddAttribute(143, "SectionTitle", "Brand");
                        __builder2.AddAttribute(144, "filterOptions", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<TeltaZa.Shared.Models.Filter.FilterOption>>(filterOptions.Brands));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(145, "\n\t\t\t\t\t\t");
                        __builder2.OpenComponent<TeltaZa.Client.Shared.Nav.FilterOptionGroupComponent>(146);
                        __builder2.AddAttribute(147, "SectionTitle", "Gender");
                        // The section titled Gender is fed from filterOptions.SizeSegment. Its
                        // ChildContent adds one extra list item, the Partner Styles checkbox,
                        // which is not a tag option: it sets PartnerStylesOnly through
                        // SetPartnersOnly instead of adding tag IDs.
                        __builder2.AddAttribute(148, "filterOptions", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<TeltaZa.Shared.Models.Filter.FilterOption>>(filterOptions.SizeSegment));
                        __builder2.AddAttribute(149, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.OpenElement(150, "li");
                            __builder3.AddAttribute(151, "class", "ps-1");
                            __builder3.AddAttribute(152, "b-754nfscfej");
                            __builder3.OpenElement(153, "label");
                            __builder3.AddAttribute(154, "class");
                            __builder3.AddAttribute(155, "b-754nfscfej");
                            __builder3.OpenElement(156, "input");
                            __builder3.AddAttribute(157, "checked", _searchParameters.PartnerStylesOnly);
                            __builder3.AddAttribute(158, "onchange", (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                                                  appState.SearchState.SetPartnersOnly((bool)e.Value);
                                              });
                            __builder3.AddAttribute(159, "type", "checkbox");
                            __builder3.AddAttribute(160, "b-754nfscfej");
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(161, " Partner Styles\n\t\t\t\t\t\t\t\t");
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(162, "\n\t\t\t\t\t\t");
                        __builder2.OpenComponent<TeltaZa.Client.Shared.Nav.FilterOptionGroupComponent>(163);
                        __builder2.AddAttribute(164, "SectionTitle", "Style");
                        __builder2.AddAttribute(165, "filterOptions", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<TeltaZa.Shared.Models.Filter.FilterOption>>(filterOptions.Styles));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(166, "\n\t\t\t\t\t\t");
                        __builder2.OpenComponent<TeltaZa.Client.Shared.Nav.FilterOptionGroupComponent>(167);
                        __builder2.AddAttribute(168, "SectionTitle", "Color");
                        __builder2.AddAttribute(169, "filterOptions", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<TeltaZa.Shared.Models.Filter.FilterOption>>(filterOptions.Colors));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(170, "\n\t\t\t\t\t\t");
                        __builder2.OpenComponent<TeltaZa.Client.Shared.Nav.FilterComponentSection>(171);
                        __builder2.AddAttribute(172, "SectionTitle", "Price");
                        __builder2.AddAttribute(173, "IsActive", (System.Func<System.Boolean>)(() => {
                              // When neither price bound is set, the section is active only for a
                              // logged-in account. Even then it must be on a non-WHSL price type,
                              // or on WHSL with regular price only and no sale price. Any min or
                              // max value makes the section active.
                              if (_searchParameters.MinPrice == null)
                              {
                                  if (_searchParameters.MaxPrice == null)
                                  {
                                      // Worked cases with both bounds null: logged in with
                                      // PriceType "MSRP" gives true. Logged in with "WHSL",
                                      // RegularPrice true and SalesPrice false gives true. "WHSL"
                                      // with SalesPrice true gives false, and any logged-out
                                      // account gives false. MinPrice 10 with MaxPrice null gives
                                      // true in every case.
                                      return appState.CustomerAccountState.AccountIsLoggedIn && (_searchParameters.PriceType != "WHSL" || (!_searchParameters.SalesPrice && _searchParameters.RegularPrice));
                                  }
                              }
                              return true;
                          }));
                        __builder2.AddAttribute(174, "SectionContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.OpenElement(175, "div");
                            __builder3.AddAttribute(176, "class", "d-flex flex-row align-items-center justify-content-between mb-4");
                            __builder3.AddAttribute(177, "b-754nfscfej");
                            __builder3.OpenElement(178, "div");
                            __builder3.AddAttribute(179, "class", "form-group me-3");
                            __builder3.AddAttribute(180, "b-754nfscfej");
                            __builder3.AddMarkupContent(181, "<label for=\"txtMinPrice\" b-754nfscfej>Min</label>\n\t\t\t\t\t\t\t\t\t\t");
                            __builder3.OpenElement(182, "input");
                            __builder3.AddAttribute(183, "id", "txtMinPrice");
                            __builder3.AddAttribute(184, "class", "form-control form-control-sm");
                            __builder3.AddAttribute(185, "type", "text");
                            __builder3.AddAttribute(186, "inputmode", "numeric");
                            __builder3.AddAttribute(187, "value", _searchParameters.MinPrice);
                            // Typing a bound only saves it to the search state through
                            // SetMinPrice. The product list changes when Search navigates, which
                            // the GO button, the Apply button, form submit or the search state's
                            // OnSearchShouldOccur event can start.
                            __builder3.AddAttribute(188, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (e) => {
                                                  SetMinPrice(e);
                                              }));
                            __builder3.AddAttribute(189, "b-754nfscfej");
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(190, "\n\t\t\t\t\t\t\t\t\t");
                            __builder3.OpenElement(191, "div");
                            __builder3.AddAttribute(192, "class", "form-group");
                            __builder3.AddAttribute(193, "b-754nfscfej");
                            __builder3.AddMarkupContent(194, "<label for=\"txtMaxPrice\" b-754nfscfej>Max</label>\n\t\t\t\t\t\t\t\t\t\t");
                            __builder3.OpenElement(195, "input");
                            __builder3.AddAttribute(196, "id", "txtMaxPrice");
                            __builder3.AddAttribute(197, "class", "form-control form-control-sm");
                            __builder3.AddAttribute(198, "type", "text");
                            __builder3.AddAttribute(199, "inputmode", "numeric");
                            __builder3.AddAttribute(200, "value", _searchParameters.MaxPrice);
                            __builder3.AddAttribute(201, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (e) => {
                                                  SetMaxPrice(e);
                                              }));
                            __builder3.AddAttribute(202, "b-754nfscfej");
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(203, "\n\t\t\t\t\t\t\t\t\t");
                            __builder3.OpenElement(204, "div");
                            __builder3.AddAttribute(205, "class", "form-group");
                            __builder3.AddAttribute(206, "b-754nfscfej");
                            __builder3.OpenElement(207, "button");
                            __builder3.AddAttribute(208, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Search));
                            __builder3.AddAttribute(209, "class", "btn btn-light mt-4");
                            __builder3.AddAttribute(210, "b-754nfscfej");
                            __builder3.AddContent(211, "GO");
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            if (appState.CustomerAccountState.AccountIsLoggedIn)
                            {
                                __builder3.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(212);
                                // The EditForm wraps the snapshot itself, so the radio group
                                // writes PriceType straight onto _searchParameters rather than
                                // through a search-state setter. The Price IsActive check above
                                // reads that same property and compares it to "WHSL" as a plain
                                // string. A change to the radio values must therefore be matched
                                // there.
                                __builder3.AddAttribute(213, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Object>(_searchParameters));
                                __builder3.AddAttribute(214, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((Meh) => {
                                    return (__builder4) =>
                                    {
                                        __builder4.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputRadioGroup<System.String>>(215);
                                        __builder4.AddAttribute(216, "class", "mb-2");
                                        __builder4.AddAttribute(217, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_searchParameters.PriceType));
                                        __builder4.AddAttribute(218, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _searchParameters.PriceType = __value, _searchParameters.PriceType))));
                                        __builder4.AddAttribute(219, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _searchParameters.PriceType));
                                        __builder4.AddAttribute(220, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                            __builder5.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputRadio<System.String>>(221);
                                            __builder5.AddAttribute(222, "Value", "MSRP");
                                            __builder5.CloseComponent();
                                            __builder5.AddMarkupContent(223, " MSRP\n\t\t\t\t\t\t\t\t\t\t\t");
                                            __builder5.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputRadio<System.String>>(224);
                                            __builder5.AddAttribute(225, "Value", "WHSL");
                                            __builder5.CloseComponent();
                                            __builder5.AddMarkupContent(226, " WHSL\n\t\t\t\t\t\t\t\t\t\t");
                                        }));
                                        __builder4.CloseComponent();
                                    };
                                }));
                                __builder3.CloseComponent();
                            }
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(227, "\n\t\t\t\t\t\t");
                        __builder2.OpenComponent<TeltaZa.Client.Shared.Nav.FilterOptionGroupComponent>(228);
                        __builder2.AddAttribute(229, "SectionTitle", "Collection");
                        __builder2.AddAttribute(230, "filterOptions", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<TeltaZa.Shared.Models.Filter.FilterOption>>(filterOptions.Occasions));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(231, "\n\t\t\t\t\t\t");
                        __builder2.OpenComponent<TeltaZa.Client.Shared.Nav.FilterComponentSection>(232);
                        __builder2.AddAttribute(233, "SectionTitle", "Warehouse Location");
                        __builder2.AddAttribute(234, "IsActive", (System.Func<System.Boolean>)(() => {
                              // The section is active while at least one warehouse code is in the
                              // list, and inactive when the list is empty.
                              return _searchParameters.Warehouse.Any();
                          }));
                        __builder2.AddAttribute(235, "SectionContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.OpenElement(236, "div");
                            __builder3.AddAttribute(237, "class", "checkbox");
                            __builder3.AddAttribute(238, "b-754nfscfej");
                            __builder3.OpenElement(239, "label");
                            __builder3.AddAttribute(240, "b-754nfscfej");
                            __builder3.OpenElement(241, "input");
                            // Each box is checked when its code string is in the Warehouse list,
                            // and WarehouseChecked adds or removes that same string. For each box,
                            // the code in the checked test and the code in the handler call must
                            // be identical.
                            __builder3.AddAttribute(242, "checked", _searchParameters.Warehouse.Contains("0010"));
                            // Checkbox changes use oninput, so the warehouse list is updated as
                            // soon as a box is toggled, without waiting for a search.
                            __builder3.AddAttribute(243, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, async (e) => await WarehouseChecked(e, "0010")));
                            __builder3.AddAttribute(244, "type", "checkbox");
                            __builder3.AddAttribute(245, "b-754nfscfej");
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(246, "\n\t\t\t\t\t\t\t\t\t\t");
                            __builder3.AddMarkupContent(247, "<span b-754nfscfej>Seattle, WA</span>");
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(248, "\n\t\t\t\t\t\t\t\t");
                            __builder3.OpenElement(249, "div");
                            __builder3.AddAttribute(250, "class", "checkbox");
                            __builder3.AddAttribute(251, "b-754nfscfej");
                            __builder3.OpenElement(252, "label");
                            __builder3.AddAttribute(253, "b-754nfscfej");
                            __builder3.OpenElement(254, "input");
                            __builder3.AddAttribute(255, "checked", _searchParameters.Warehouse.Contains("0020"));
                            __builder3.AddAttribute(256, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, async (e) => await WarehouseChecked(e, "0020")));
                            __builder3.AddAttribute(257, "type", "checkbox");
                            __builder3.AddAttribute(258, "b-754nfscfej");
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(259, "\n\t\t\t\t\t\t\t\t\t\t");
                            __builder3.AddMarkupContent(260, "<span b-754nfscfej>Cincinnati, OH</span>");
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            // The third warehouse option is shown only when the current account's
                            // SalesOrg is "1010". GetCurrentCustomerAccount() is dereferenced here
                            // without a null check.
                            if (appState.CustomerAccountState.GetCurrentCustomerAccount().SalesOrg == "1010")
                            {
                                __builder3.OpenElement(261, "div");
                                __builder3.AddAttribute(262, "class", "checkbox");
                                __builder3.AddAttribute(263, "b-754nfscfej");
                                __builder3.OpenElement(264, "label");
                                __builder3.AddAttribute(265, "b-754nfscfej");
                                __builder3.OpenElement(266, "input");
                                __builder3.AddAttribute(267, "checked", _searchParameters.Warehouse.Contains("0040"));
                                __builder3.AddAttribute(268, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, async (e) => await WarehouseChecked(e, "0040")));
                                __builder3.AddAttribute(269, "type", "checkbox");
                                __builder3.AddAttribute(270, "b-754nfscfej");
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(271, " \n\t\t\t\t\t\t\t\t\t\t\t");
                                __builder3.AddMarkupContent(272, "<span b-754nfscfej>Toronto, ON</span>");
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                            }
                        }));
                        __builder2.CloseComponent();
                    }
                }));
                __builder.CloseComponent();
            }
            // The Apply button sits outside the _searchParameters block, so it can be shown before
            // loading finishes. A click at that point reaches Search, which returns without
            // navigating.
            __builder.CloseElement();
            __builder.AddMarkupContent(273, "\n\t\t");
            __builder.OpenElement(274, "button");
            __builder.AddAttribute(275, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Search));
            __builder.AddAttribute(276, "class", "btn btn-primary filtersearchBtn");
            __builder.AddAttribute(277, "b-754nfscfej");
            __builder.AddContent(278, "Apply");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(279, "\n\t");
            __builder.OpenElement(280, "div");
            __builder.AddAttribute(281, "class", "position-relative w-100");
            __builder.AddAttribute(282, "b-754nfscfej");
            __builder.OpenElement(283, "button");
            __builder.AddAttribute(284, "type", "button");
            // The toggle's own class follows collapseClass. "filters-show" and
            // "filters-unanimated-show" give collapse-btn-show, while "filters-collapsed",
            // "filters-collapsed d-none" and "filters-unanimated-collapsed" give
            // collapse-btn-collapsed. During the 350 ms delay in ToggleState the class is already
            // "filters-collapsed", so the button switches before the body is hidden.
            __builder.AddAttribute(285, "class", "collapse-btn " + (collapseClass.Contains("show") ? "collapse-btn-show" : "collapse-btn-collapsed"));
            __builder.AddAttribute(286, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ToggleState));
            __builder.AddAttribute(287, "b-754nfscfej");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        /// <summary>
        /// appState is the object every filter change passes through. SearchState holds the
        /// parameters, the collapse class and the events this component subscribes to, and
        /// CustomerAccountState decides the login-dependent sections.
        /// </summary>
        [Inject]
        private AppState appState { get; set; }
        [Inject]
        NavigationManager navManager { get; set; }
        /// <summary>
        /// Local storage is only read in this class: "FilterOptions" in OnInitializedAsync, and
        /// "AcctChanged" in OnAfterRenderAsync and Search.
        /// </summary>
        [Inject]
        Blazored.LocalStorage.ILocalStorageService localStorage { get; set; }
        /// <summary>
        /// GetFilterOptions and LoadFilterOptions both pass a path starting with a slash, which
        /// HttpClient resolves against its BaseAddress.
        /// </summary>
        [Inject]
        System.Net.Http.HttpClient httpClient { get; set; }
        /// <summary>
        /// The collapse class is held in the search state, not on this component, so it survives
        /// this component being re-created.
        /// </summary>
        string collapseClass
        {
            get
            {
                // The values set in this class are "filters-unanimated-show",
                // "filters-unanimated-collapsed", "filters-show", "filters-collapsed" and
                // "filters-collapsed d-none". ToggleState, HandleLocationChange and the toggle
                // button tell open from closed by testing for "show".
                return appState.SearchState.filtersCollapseClass;
            }
            set
            {
                appState.SearchState.filtersCollapseClass = value;
            }
        }
        /// <summary>
        /// Filter options come from local storage when the "FilterOptions" key exists, otherwise
        /// from the server. Either way, the search parameters are loaded afterwards, and nothing
        /// inside the _searchParameters block renders until then.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The panel starts expanded, using the unanimated class so there is no collapse
            // animation on first load.
            collapseClass = "filters-unanimated-show";
            // When the key exists, the stored options are used as they are. Unlike
            // LoadFilterOptions, this branch neither calls SetFlatFilterOptions nor applies the
            // null fallback, so a stored JSON null leaves filterOptions null and the sections
            // unrendered.
            var hasStoredOptions = await localStorage.ContainKeyAsync("FilterOptions");
            if (!hasStoredOptions)
            {
                await LoadFilterOptions();
            }
            else
            {
                filterOptions = await localStorage.GetItemAsync<TeltaZa.Shared.Models.Filter.FilterOptions>("FilterOptions");
            }
            // The parameters are read only after the options are in place. When the block guarded
            // by _searchParameters first renders, the sections inside it can therefore render as
            // well, unless the stored options were null.
            _searchParameters = appState.SearchState.GetSearchParameters();
            StateHasChanged();
        }
        /// <summary>
        /// Event subscriptions are made once, on the first render, and removed in DisposeAsync.
        /// Subscribing again on later renders would make each handler run more than once.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool isFirstRender)
        {
            if (isFirstRender)
            {
                // Search is attached as a plain Action, so the search state can start a navigation
                // without any UI event. Its async void body runs on its own, and the code raising
                // the event cannot await it.
                appState.SearchState.OnSearchShouldOccur += this.Search;
                // HandleSearchStateChange is the only path that refreshes _searchParameters after
                // initialization. Without this subscription, the controls would keep showing the
                // values they had when the component loaded.
                appState.SearchState.OnSearchStateChanged += HandleSearchStateChange;
                navManager.LocationChanged += HandleLocationChange;
                // A change of customer account reloads the filter options from the server,
                // replacing any copy taken from local storage, because LoadFilterOptions always
                // calls the endpoint.
                appState.CustomerAccountState.OnCustomerAccountChangedAsync += LoadFilterOptions;
            }
            var acctState = await localStorage.GetItemAsync<bool>("AcctChanged");
        }
        /// <summary>
        /// A forced reset clears the active flags of the registered child components and then
        /// clears the request flag, so the reset happens once per request. The parameters are then
        /// re-read from the search state.
        /// </summary>
        void HandleSearchStateChange()
        {
            // ResetAll runs before the flag is cleared and before the snapshot is re-read. The
            // child flags are therefore already false when StateHasChanged re-renders the panel
            // below.
            if (appState.SearchState.ForceFilterReset)
            {
                ResetAll();
                appState.SearchState.ForceFilterReset = false;
            }

            // The snapshot is reassigned on every event, not only after a reset. Every checkbox,
            // select and price box bound to _searchParameters then shows the search state's
            // current values after any reported change.
            _searchParameters = appState.SearchState.GetSearchParameters();
            StateHasChanged();
        }
        /// <summary>
        /// On navigation the panel keeps its open or closed state but switches to the unanimated
        /// classes, so a page change does not replay the slide animation.
        /// </summary>
        void HandleLocationChange(object sender, LocationChangedEventArgs e)
        {
            // Examples: "filters-show" becomes "filters-unanimated-show". Both "filters-collapsed
            // d-none" and "filters-collapsed" become "filters-unanimated-collapsed", which drops
            // the d-none that ToggleState added.
            if (collapseClass.Contains("show"))
            {
                collapseClass = "filters-unanimated-show";
            }
            else
            {
                collapseClass = "filters-unanimated-collapsed";
            }
            StateHasChanged();
        }
        /// <summary>
        /// Snapshot of the search state's parameters. It is null until OnInitializedAsync sets it
        /// and is reassigned on every OnSearchStateChanged. Most controls read it and write to the
        /// search state, but the keyword box and the price type radios write into it directly.
        /// </summary>
        public ProductSearchParameters _searchParameters;
        /// <summary>
        /// Collapsing first applies "filters-collapsed" and re-renders so the animation runs. After
        /// 350 ms it adds d-none to hide the panel. Expanding swaps to "filters-show" at once.
        /// Every open class contains "show", which the toggle relies on.
        /// </summary>
        async Task ToggleState()
        {
            if (collapseClass.Contains("show"))
            {
                // Trace of a collapse from "filters-show": the class becomes "filters-collapsed"
                // and is rendered at once, so the collapse styling applies while the body is still
                // displayed. After the 350 ms delay, the final StateHasChanged renders the hidden
                // panel.
                collapseClass = "filters-collapsed";
                StateHasChanged();
                await Task.Delay(350);
                // The d-none is appended rather than assigned, giving "filters-collapsed d-none".
                // The string still lacks "show", so the next toggle expands the panel.
                collapseClass = collapseClass + " d-none";
            }
            else
            {
                // Expanding has no delay. "filters-show" replaces the whole class, which also
                // removes any d-none.
                collapseClass = "filters-show";
            }
            StateHasChanged();
        }
        /// <summary>
        /// This is async void because it is subscribed as a plain handler to OnSearchShouldOccur
        /// and also bound to form submit. Any exception thrown after the first await is not
        /// observed by the caller. It returns early until _searchParameters has been loaded in
        /// OnInitializedAsync.
        /// </summary>
        async void Search()
        {
            if (_searchParameters == null)
            {
                return;
            }
            // The "AcctChanged" key is checked before it is read, so an absent key never counts as
            // a change. When the stored flag is true, the search state is refreshed from the
            // account before the query string is built.
            var changedAccount = await localStorage.ContainKeyAsync("AcctChanged");
            if (changedAccount)
            {
                var acctChanged = await localStorage.GetItemAsync<bool>("AcctChanged");
                if (acctChanged)
                {
                    appState.SearchState.UpdateSearchFromAccount();
                }
            }
            // Keywords are bound directly to _searchParameters by the text box, not to the search
            // state. They are copied into the search state here, before GetQueryParametersAsUri,
            // so the query includes the latest typed keywords.
            appState.SearchState.SaveKeywords(_searchParameters.Keywords);
            // The query comes from the search state, not from _searchParameters. Only values saved
            // there, including the keywords just copied, reach the URL.
            var queryParams = appState.SearchState.GetQueryParametersAsUri();
            // queryParams is appended directly after /products, so it must carry its own leading
            // separator.
            navManager.NavigateTo($"/products{queryParams}");
        }
        /// <summary>
        /// Registration does no duplicate check, so a component added twice is listed twice.
        /// ResetAll only sets a flag, so a duplicate costs one extra assignment.
        /// </summary>
        internal void AddFilterOptionComponent(FilterOptionComponent optionComponent)
        {
            this.filterOptionComponents.Add(optionComponent);
        }
        internal void AddFilterOptionGroupComponent(FilterOptionGroupComponent optionComponent)
        {
            this.filterOptionGroups.Add(optionComponent);
        }
        internal void AddFilterOptionSectionComponent(FilterComponentSection optionComponent)
        {
            this.filterOptionSections.Add(optionComponent);
        }
        /// <summary>
        /// Adds the warehouse code when the box is checked and removes it when it is unchecked. The
        /// event value is expected to be a bool.
        /// </summary>
        private async Task WarehouseChecked(Microsoft.AspNetCore.Components.ChangeEventArgs e, string warehouse)
        {
            // The two separate tests give the same result as if/else: true adds the code and false
            // removes it. For example, ticking the "0020" box adds "0020", and unticking it
            // removes "0020".
            if ((bool)e.Value)
            {
                appState.SearchState.AddWarehouse(warehouse);
            }
            if (!(bool)e.Value)
            {
                appState.SearchState.RemoveWarehouse(warehouse);
            }
        }
        /// <summary>
        /// Date binding for the "Available by" input. It reads the date from the current search
        /// parameters and writes it through SetAvailabilityFilters, so the exclusivity rule also
        /// applies to dates typed by the user.
        /// </summary>
        DateTime? AvailableBy
        {
            get
            {
                return _searchParameters.AvailableBy;
            }
            set
            {
                // The setter call is not awaited. A date picked in the input therefore always
                // resets the availability checkboxes to Noset. Clearing the date passes null,
                // which leaves both availability and the date unset.
                SetAvailabilityFilters(ProductAvailability.Noset, value);
            }
        }
        /// <summary>
        /// Availability and AvailableBy are kept mutually exclusive. A concrete availability clears
        /// the date, and a date forces Noset. For example, (All, some date) is stored as (All,
        /// null), and (Noset, some date) is stored as (Noset, that date).
        /// </summary>
        private async Task SetAvailabilityFilters(ProductAvailability Availability, DateTime? AvailableBy = null)
        {
            // Order matters: the first test clears the date before the second one reads it. When a
            // concrete availability and a date arrive together, the availability wins and the date
            // is dropped.
            if (Availability != ProductAvailability.Noset)
            {
                AvailableBy = null;
            }
            if (AvailableBy != null)
            {
                Availability = ProductAvailability.Noset;
            }
            // Both values go to the search state in one call, so the pair stored there always
            // follows the exclusivity rule. The re-render below uses the snapshot, which changes
            // only when HandleSearchStateChange reassigns it.
            appState.SearchState.SetAvailability(Availability, AvailableBy);
            StateHasChanged();
        }
        public async Task<TeltaZa.Shared.Models.Filter.FilterOptions> GetFilterOptions()
        {
            // Returns the server's options exactly as deserialized. Unlike LoadFilterOptions, it
            // applies no null fallback, does not assign filterOptions, and does not pass them to
            // the search state.
            return await httpClient.GetFromJsonAsync<TeltaZa.Shared.Models.Filter.FilterOptions>("/apis/product/tag/filteroptions");
        }
        /// <summary>
        /// Loads options from the server and falls back to an empty FilterOptions when the response
        /// is null, so rendering never dereferences null options. The flat list is passed to the
        /// search state before re-rendering.
        /// </summary>
        public async Task LoadFilterOptions()
        {
            var options = await httpClient.GetFromJsonAsync<TeltaZa.Shared.Models.Filter.FilterOptions>("/apis/product/tag/filteroptions");
            // GetFromJsonAsync throws on a non-success status code, so the fallback covers only a
            // response whose body is JSON null. A failed request propagates to whoever awaited
            // LoadFilterOptions, including OnInitializedAsync.
            filterOptions = (options == null ? new TeltaZa.Shared.Models.Filter.FilterOptions() : options);
            // The flat list is set in the search state before the re-render, so anything reading
            // it from the state after this method completes sees the new options.
            await appState.SearchState.SetFlatFilterOptions(filterOptions);
            StateHasChanged();
        }
        /// <summary>
        /// Size run choices. The key is the units-per-size threshold sent to the search state. 0
        /// means no size run restriction and is the value that keeps the availability section
        /// inactive.
        /// </summary>
        Dictionary<int, String> SizeRuns = new Dictionary<int, string>
        {
            {0,"Show me all items" },
            {12,"Items with 12 units per size" },
            {50,"Items with 50 units per size" },
            {150,"Items with 150 units per size" }
        };

        /// <summary>
        /// Adds this option's tag IDs and, recursively, those of all its child options to the
        /// current tag list, skipping duplicates. It saves to the search state only once, at the
        /// top-level call, so a whole subtree produces a single save.
        /// </summary>
        public void AddChecked(FilterOption Option, bool IsTopLevel = true)
        {
            // The tag list is changed in place and passed to SaveTagIds only at the top level.
            // Example for one level: with Option.TagIDs [3, 4] and a current list [4], only 3 is
            // added, giving [4, 3].
            var currTagIDs = appState.SearchState.GetSearchParameters().TagIDs;
            foreach (int tag in Option.TagIDs)
            {
                if (!currTagIDs.Contains(tag))
                {
                    currTagIDs.Add(tag);

                }
            }
            // Each child option is handled by a nested call with IsTopLevel false, which adds its
            // tags but does not save. The depth of the recursion follows the depth of the option
            // tree.
            foreach (var filter in Option.filterOptions)
            {
                AddChecked(filter, false);
            }
            // IsTopLevel defaults to true, so an outside caller gets the save without passing it.
            if (IsTopLevel) { appState.SearchState.SaveTagIds(currTagIDs); };
        }
        /// <summary>
        /// This mirrors AddChecked. It removes the tag IDs of the option and all its descendants,
        /// and saves once at the top level. IDs that are not present are ignored.
        /// </summary>
        public void RemoveChecked(FilterOption Option, bool IsTopLevel = true)
        {
            var currTagIDs = appState.SearchState.GetSearchParameters().TagIDs;
            foreach (int tag in Option.TagIDs)
            {
                if (currTagIDs.Contains(tag))
                {
                    // List.Remove takes out only the first match. Because AddChecked skips tags
                    // that are already present, a tag added through it appears once, and this
                    // single removal clears it.
                    currTagIDs.Remove(tag);

                }
            }
            foreach (var filter in Option.filterOptions)
            {
                RemoveChecked(filter, false);
            }
            if (IsTopLevel) { appState.SearchState.SaveTagIds(currTagIDs); };
        }
        /// <summary>
        /// Text that does not parse as a decimal, including an empty box, clears the max price by
        /// saving null. A value such as "49.99" is saved as 49.99m.
        /// </summary>
        void SetMaxPrice(ChangeEventArgs e)
        {
            // decimal.TryParse here follows the current culture, so the decimal separator a user
            // must type depends on it. Values are saved without range checks, so a negative number
            // or a maximum below the minimum is stored as parsed.
            appState.SearchState.SaveMaxPrice(decimal.TryParse((string)e.Value, out var maxPrice) ? maxPrice : null);
        }
        /// <summary>
        /// Works the same way for the minimum price: unparseable text clears it to null instead of
        /// keeping the previous bound.
        /// </summary>
        void SetMinPrice(ChangeEventArgs e)
        {
            // Example: "10" is saved as 10m. "ten" or an empty box saves null, which leaves the
            // Price section's IsActive to depend on MaxPrice and the price-type rule.
            appState.SearchState.SaveMinPrice(decimal.TryParse((string)e.Value, out var minPrice) ? minPrice : null);
        }
        /// <summary>
        /// Clears the active flag on every registered section and option component. Groups are not
        /// touched.
        /// </summary>
        public void ResetAll()
        {
            // This changes neither the search state nor the display. HandleSearchStateChange calls
            // it and then re-renders, so the flags cleared here show on that render.
            filterOptionSections.ForEach(x => x.isActive = false);
            filterOptionComponents.ForEach(x => x.isActive = false);
        }
        /// <summary>
        /// Removes every handler added in OnAfterRenderAsync, so the app state and navigation
        /// manager no longer call into this component once it is disposed.
        /// </summary>
        public async ValueTask DisposeAsync()
        {

            // Each -= uses the same method group as the matching +=. Delegates for the same method
            // on the same instance compare equal, so each removal finds the handler added in
            // OnAfterRenderAsync. If no first render completed, these removals find nothing and
            // leave the events unchanged.
            appState.SearchState.OnSearchShouldOccur -= this.Search;
            appState.SearchState.OnSearchStateChanged -= HandleSearchStateChange;
            navManager.LocationChanged -= HandleLocationChange;
            appState.CustomerAccountState.OnCustomerAccountChangedAsync -= LoadFilterOptions;

        }
    }
}
