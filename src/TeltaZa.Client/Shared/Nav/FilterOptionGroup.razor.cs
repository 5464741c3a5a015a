/*
 * Renders a titled FilterComponentSection holding the top-level options of one filter group, each
 * as a FilterOptionComponent, followed by any ChildContent, and registers itself with the
 * cascading SiteFilter on initialization.
 */
using TeltaZa.Shared.Models.Filter;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;


namespace TeltaZa.Client.Shared.Nav
{
    public class FilterOptionGroupComponent : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string SectionTitle { get; set; } = string.Empty;

        [Parameter]
        public List<FilterOption> filterOptions { get; set; } = new();

        [Parameter]
        public bool groupDisableCheckbox { get; set; }

        [CascadingParameter(Name = "FilterTree")]
        [EditorRequired]
        public SiteFilter siteFilter { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A null list renders nothing at all, while an empty list renders the section with no
            // content.
            if (filterOptions != null)
            {
                builder.OpenComponent<FilterComponentSection>(0);
                builder.AddAttribute(1, "SectionTitle", SectionTitle);
                builder.AddAttribute(2, "SectionContent", new RenderFragment(sectionBuilder =>
                {
                    if (filterOptions.Count > 0)
                    {
                        sectionBuilder.OpenElement(3, "ul");
                        sectionBuilder.AddAttribute(4, "class", "ps-0");
                        sectionBuilder.AddAttribute(5, "b-ie10qqpvas");
                        // Only options whose MenuID is null or 0 are listed here;
                        // GetValueOrDefault turns null into 0, so both count as top level.
                        foreach (var option in filterOptions.Where(x => x.MenuID.GetValueOrDefault() == 0))
                        {
                            sectionBuilder.OpenComponent<FilterOptionComponent>(6);
                            sectionBuilder.AddAttribute(7, "filterOption", option);
                            // groupDisableCheckbox reaches only these top-level options, not the
                            // nested ones they render.
                            sectionBuilder.AddAttribute(8, "disableCheckbox", groupDisableCheckbox);
                            sectionBuilder.CloseComponent();
                        }
                        // Extra markup goes inside the same list, after the generated options.
                        sectionBuilder.AddContent(9, ChildContent);
                        sectionBuilder.CloseElement();
                    }
                }));
                builder.CloseComponent();
            }
        }

        protected async override Task OnInitializedAsync()
        {
            // Uses the SiteFilter from the cascading FilterTree value without a null check, so the
            // group must sit inside that cascade.
            siteFilter.AddFilterOptionGroupComponent(this);
        }
    }
}
