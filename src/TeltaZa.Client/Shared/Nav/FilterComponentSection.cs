using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TeltaZa.Client.Shared.Nav
{
    /// <summary>
    /// One titled section of the filter panel. The title toggles it open; it opens by itself when
    /// IsActive says the search uses it or when an option inside calls SetActiveState(true). The
    /// content stays rendered while closed, so the options inside keep tracking the search. It
    /// cascades itself to those options as "SectionParent" and registers with the SiteFilter.
    /// </summary>
    public class FilterComponentSection : ComponentBase
    {
        [Parameter]
        public string SectionTitle { get; set; } = string.Empty;

        [Parameter]
        public Func<bool> IsActive { get; set; }

        [Parameter]
        public RenderFragment SectionContent { get; set; }

        [CascadingParameter(Name = "FilterTree")]
        public SiteFilter siteFilter { get; set; }

        public bool isActive = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "filter-section " + (isActive ? "active" : ""));
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "filter-section-title d-flex justify-content-between");
            builder.AddAttribute(4, "role", "button");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { isActive = !isActive; }));
            builder.OpenElement(6, "span");
            builder.AddContent(7, SectionTitle);
            builder.CloseElement();
            builder.AddMarkupContent(8, isActive ? "<i class=\"bi bi-dash\"></i>" : "<i class=\"bi bi-plus\"></i>");
            builder.CloseElement();
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "filter-section-content " + (isActive ? "" : "d-none"));
            builder.OpenComponent<CascadingValue<FilterComponentSection>>(11);
            builder.AddAttribute(12, "Value", this);
            builder.AddAttribute(13, "Name", "SectionParent");
            builder.AddAttribute(14, "IsFixed", true);
            builder.AddAttribute(15, "ChildContent", SectionContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(16, "<hr>");
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            siteFilter?.AddFilterOptionSectionComponent(this);
        }

        protected override void OnParametersSet()
        {
            if (IsActive != null && IsActive())
                isActive = true;
        }

        /// <summary>Opens (true) or closes the section; options call it when they are ticked.</summary>
        public void SetActiveState(bool IsActive)
        {
            isActive = IsActive;
            StateHasChanged();
        }
    }
}
