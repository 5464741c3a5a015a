/*
 * Renders one entry of a nested filter tree as a list item with an optional checkbox. Options that
 * have children also get a sub-list of further FilterOptionComponent instances, and each child
 * receives this instance as its cascading "OptionParent". The displayed state is recomputed by
 * EvaluateState at start-up and whenever the app's search state raises OnSearchStateChanged. A
 * leaf is checked when all its tag IDs are in the current search, and a parent is checked,
 * indeterminate or clear by how many of its tagged descendants match. Ticking a box only asks the
 * cascading SiteFilter to add or remove the option. An option that ends up checked or
 * indeterminate marks itself, its direct option parent and its section as active.
 */
using TeltaZa.Client.Code;
using TeltaZa.Shared.Models.Filter;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace TeltaZa.Client.Shared.Nav
{
    public class FilterOptionComponent : ComponentBase, IDisposable
    {
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private AppState appState { get; set; }
        /// <summary>
        /// Loaded in OnInitializedAsync and used only to set the checkbox's indeterminate state,
        /// which EvaluateState does for options with children.
        /// </summary>
        private IJSObjectReference filterOptionModule;
        /// <summary>
        /// The label's for attribute, the input's id and the JavaScript calls all use this value,
        /// so the three must stay in step; it is set once in OnInitializedAsync.
        /// </summary>
        private string checkboxId;
        /// <summary>
        /// Snapshot of the search's tag IDs, refreshed at the start of each EvaluateState and read
        /// by FilterOptionIsChecked.
        /// </summary>
        private List<int> searchTags = new();

        [Parameter]
        public FilterOption filterOption { get; set; }

        [CascadingParameter(Name = "FilterTree")]
        public SiteFilter siteFilter { get; set; }

        [CascadingParameter(Name = "SectionParent")]
        public FilterComponentSection filterSectionParent { get; set; }

        [CascadingParameter(Name = "OptionParent")]
        public FilterOptionComponent filterOptionParent { get; set; }

        [Parameter]
        public bool disableCheckbox { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "ps-1");
            builder.AddAttribute(2, "b-4vffnh6u7v");
            builder.OpenElement(3, "div");
            // Clicking the row toggles expansion; the label inside stops propagation, so ticking
            // the checkbox does not also toggle the row.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => { isActive = !isActive; }));
            // Only options with children get the collapsible class; active is added when isActive
            // is set.
            builder.AddAttribute(5, "class", "checkbox py-0 " + (filterOption.filterOptions.Count > 0 ? "collapsible" : "") + " " + (isActive ? "active" : ""));
            builder.AddAttribute(6, "b-4vffnh6u7v");
            if (!disableCheckbox)
            {
                builder.OpenElement(7, "label");
                builder.AddAttribute(8, "for", checkboxId);
                builder.AddAttribute(9, "class", "filter-label");
                builder.AddEventStopPropagationAttribute(10, "onclick", true);
                builder.AddAttribute(11, "b-4vffnh6u7v");
                builder.OpenElement(12, "input");
                builder.AddAttribute(13, "id", checkboxId);
                builder.AddAttribute(14, "type", "checkbox");
                builder.AddAttribute(15, "checked", isChecked);
                // Passes the wanted state, the opposite of isChecked; an indeterminate box has
                // isChecked false, so clicking it asks to select the option.
                builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => OnSelected(!isChecked)));
                builder.AddAttribute(17, "b-4vffnh6u7v");
                builder.CloseElement();
                builder.AddMarkupContent(18, "\n                ");
                builder.OpenElement(19, "span");
                builder.AddAttribute(20, "b-4vffnh6u7v");
                builder.AddContent(21, new MarkupString(filterOption.Description));
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Without a checkbox the label shows the description but has no handler or
                // stop-propagation, so clicks reach the row and only toggle expansion.
                builder.OpenElement(22, "label");
                builder.AddAttribute(23, "for", checkboxId);
                builder.AddAttribute(24, "class", "filter-label");
                builder.AddAttribute(25, "b-4vffnh6u7v");
                builder.OpenElement(26, "span");
                builder.AddAttribute(27, "b-4vffnh6u7v");
                builder.AddContent(28, new MarkupString(filterOption.Description));
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Children render recursively, each with this component cascaded as OptionParent so it
            // can mark this row active.
            if (filterOption.filterOptions.Count > 0)
            {
                builder.OpenElement(29, "ul");
                builder.AddAttribute(30, "class", "ps-1");
                builder.AddAttribute(31, "b-4vffnh6u7v");
                foreach (var childOption in filterOption.filterOptions)
                {
                    builder.OpenComponent<CascadingValue<FilterOptionComponent>>(32);
                    builder.AddAttribute(33, "Value", this);
                    builder.AddAttribute(34, "Name", "OptionParent");
                    // IsFixed tells Blazor the cascaded value never changes, so children are not
                    // re-rendered on its account.
                    builder.AddAttribute(35, "IsFixed", true);
                    builder.AddAttribute(36, "ChildContent", new RenderFragment(childBuilder =>
                    {
                        childBuilder.OpenComponent<FilterOptionComponent>(37);
                        // Only the option is passed, so nested options get no disableCheckbox
                        // value and show a checkbox.
                        childBuilder.AddAttribute(38, "filterOption", childOption);
                        childBuilder.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            checkboxId = $"{filterOption.Description}-{filterOption.GetHashCode()}";

            // The module must be loaded before the subscription and the first EvaluateState below,
            // because EvaluateState calls into it for options with children.
            filterOptionModule = await JSRuntime.InvokeAsync<IJSObjectReference>("import", "./js/FilterOption.js");

            appState.SearchState.OnSearchStateChanged += EvaluateState;

            siteFilter.AddFilterOptionComponent(this);
            EvaluateState();
        }

        /// <summary>
        /// Recomputes isChecked, isIndeterminateCheck and isActive from the current search tags.
        /// </summary>
        private void EvaluateState()
        {
            searchTags = appState.SearchState.GetSearchParameters().TagIDs.ToList();

            // Both flags start cleared so an earlier state cannot survive a search that no longer
            // matches.
            isActive = false;
            isIndeterminateCheck = false;

            if (filterOption.filterOptions.Count > 0)
            {
                // Walks the descendants through a stack; an option with tag IDs counts as one unit
                // and its own children are not visited, while an option without tag IDs is
                // replaced in the count by its children.
                Stack<FilterOption> filterOptionHeirarchy = new();
                foreach (var option in filterOption.filterOptions)
                {
                    filterOptionHeirarchy.Push(option);
                }

                int totalOptions = filterOption.filterOptions.Count;
                int checkedNumber = 0;
                while (filterOptionHeirarchy.Any())
                {
                    var current = filterOptionHeirarchy.Pop();

                    if (current.TagIDs.Any())
                    {
                        if (FilterOptionIsChecked(current))
                        {
                            ++checkedNumber;
                        }
                        continue;
                    }

                    // Example: children A (tag 1) and B (no tags; children C tag 2, D tag 3) start
                    // totalOptions at 2, B drops it to 1 and adds 2, giving 3; with search tags 1
                    // and 2, checkedNumber is 2, so the box turns indeterminate. An untagged
                    // option with no children just drops out.
                    --totalOptions;
                    foreach (var child in current.filterOptions)
                    {
                        ++totalOptions;
                        filterOptionHeirarchy.Push(child);
                    }
                }

                // Checked needs at least one match and every counted option matched; when nothing
                // is counted, totalOptions is 0 and the final branch clears the box.
                if (checkedNumber > 0 && checkedNumber == totalOptions)
                {
                    isChecked = true;
                    // Indeterminate is a DOM property with no HTML attribute, so it is set through
                    // JavaScript on the element with checkboxId.
                    filterOptionModule.InvokeVoidAsync("setIndeterminateState", false, checkboxId);
                }
                else if (checkedNumber > 0)
                {
                    isIndeterminateCheck = true;
                    isChecked = false;
                    filterOptionModule.InvokeVoidAsync("setIndeterminateState", true, checkboxId);
                }
                else
                {
                    isChecked = false;
                    filterOptionModule.InvokeVoidAsync("setIndeterminateState", false, checkboxId);
                }
            }
            else
            {
                // A leaf checks only its own tag IDs; it re-renders here only when the value
                // actually changes.
                if (FilterOptionIsChecked(filterOption))
                {
                    if(!isChecked)
                    {
                        isChecked = true;
                        StateHasChanged();
                    }
                }
                else
                {
                    if (isChecked)
                    {
                        isChecked = false;
                        StateHasChanged();
                    }
                }
            }

            // A matched or partly matched option expands itself and tells its option parent, if
            // any, and its section.
            if (isChecked || isIndeterminateCheck)
            {
                isActive = true;
                filterOptionParent?.SetActiveState(true);
                filterSectionParent.SetActiveState(true);
            }
            else
            {
                isActive = false;
            }

            StateHasChanged();
        }

        /// <summary>
        /// False for an option with no tag IDs; otherwise every tag ID must be in searchTags, so
        /// tags 4 and 7 match a search of 4, 7 and 9 but not a search of 4 alone.
        /// </summary>
        private bool FilterOptionIsChecked(FilterOption option)
        {
            var TagIDsRequired = option.TagIDs;
            return TagIDsRequired.Any() && TagIDsRequired.All(tagID => searchTags.Contains(tagID));
        }

        /// <summary>
        /// Called by child options; it passes activation on to the section only, not to the next
        /// option up, and never clears the section.
        /// </summary>
        public void SetActiveState(bool IsActive)
        {
            isActive = IsActive;

            if (IsActive)
            {
                filterSectionParent.SetActiveState(true);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Only updates SiteFilter; isChecked is not changed here and changes only in
        /// EvaluateState.
        /// </summary>
        private async Task OnSelected(bool Value)
        {
            if (Value)
            {
                siteFilter.AddChecked(filterOption, true);
            }
            else
            {
                siteFilter.RemoveChecked(filterOption, true);
            }
        }

        private bool isIndeterminateCheck = false;

        private bool isChecked = false;

        /// <summary>
        /// Drives the row's active class; set by row clicks, EvaluateState and SetActiveState.
        /// </summary>
        public bool isActive = false;

        public void Dispose()
        {
            // Unsubscribes so the search state stops calling EvaluateState on a removed component.
            appState.SearchState.OnSearchStateChanged -= EvaluateState;
        }
    }
}
