/*
 * Fetches node lists from the pages API and renders them as columns of headings and links. The
 * lists are fetched again on every OnParametersSetAsync. At init the component also subscribes to
 * the account-changed event, so switching customer account refetches and re-renders it; Dispose
 * unsubscribes. Each request carries the current account's SalesOrg, CustomerGroup and
 * CustomerType, plus isAdmin.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Client.Code;
using TeltaZa.Shared.Models.DynamicPage;
using TeltaZa.Shared.Models.General;

namespace TeltaZa.Client.Shared.DynamicPage
{
    /// <summary>
    /// Columns of links from node lists: the list named PagePath (the footer is "footer"), or the
    /// lists a container's items link to. Each top node is a column heading, its children the
    /// column's links. The server leaves out the nodes the current account and user may not see;
    /// with isAdmin (the page editor's preview) it keeps them all.
    /// </summary>
    public class NodeListComponent : ComponentBase, IDisposable
    {
        [Inject]
        private HttpClient httpClient { get; set; }

        [Inject]
        private AppState appState { get; set; }

        [Parameter]
        public string? PagePath { get; set; }

        [Parameter]
        public PageItemContainer? container { get; set; }

        [Parameter]
        public bool isAdmin { get; set; }

        /// <summary>
        /// LoadNodes replaces this list as a whole instead of changing it in place, so a render
        /// during a load shows the previous lists.
        /// </summary>
        private List<NodeList> nodes = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "nodeList mb-3");

            // The null-conditional check means container is not null inside this branch.
            if (!string.IsNullOrEmpty(container?.Name))
            {
                builder.OpenElement(2, "h3");
                builder.AddContent(3, container.Name);
                builder.CloseElement();
            }

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");
            // Columns are sorted by DisplayOrder at render time. OrderBy is stable, so ties keep
            // the order in which they were fetched.
            foreach (NodeList node in nodes.OrderBy(x => x.DisplayOrder))
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col-6 col-md-3 mb-3");

                builder.OpenElement(8, "h6");
                builder.AddAttribute(9, "class", "fw-bold");
                // AddLink takes a single sequence number and opens its own region, so its internal
                // numbers don't clash with this loop's.
                AddLink(builder, 10, node);
                builder.CloseElement();

                builder.OpenElement(11, "ul");
                builder.AddAttribute(12, "class", "list-unstyled");
                foreach (NodeList child in node.ChildNodes.OrderBy(x => x.DisplayOrder))
                {
                    builder.OpenElement(13, "li");
                    AddLink(builder, 14, child);
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        private static void AddLink(RenderTreeBuilder builder, int sequence, NodeList node)
        {
            builder.OpenRegion(sequence);
            // A node with no NodeUrl renders its title as plain text instead of a link.
            if (string.IsNullOrEmpty(node.NodeUrl))
            {
                builder.AddContent(0, node.NodeTitle);
            }
            else
            {
                builder.OpenElement(1, "a");
                builder.AddAttribute(2, "href", node.NodeUrl);
                builder.AddContent(3, node.NodeTitle);
                builder.CloseElement();
            }
            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            // This method has no await and so completes synchronously. The handler is removed in
            // Dispose; without that, the AppState event would keep calling Reload on a disposed
            // component.
            appState.CustomerAccountState.OnCustomerAccountChangedAsync += Reload;
        }

        protected override async Task OnParametersSetAsync()
        {
            await LoadNodes();
        }

        /// <summary>
        /// Reload is triggered by an event outside Blazor's lifecycle, so it must call
        /// StateHasChanged itself to re-render.
        /// </summary>
        private async Task Reload()
        {
            await LoadNodes();
            StateHasChanged();
        }

        /// <summary>
        /// One request per list: PagePath's, or each LinkedNodeList of the container's items.
        /// </summary>
        private async Task LoadNodes()
        {
            // PagePath takes precedence when set. Otherwise a null container, or items with no
            // LinkedNodeList, give no lists, and nodes ends up empty.
            var lists = !string.IsNullOrEmpty(PagePath)
                ? new List<string> { PagePath }
                : (container?.Items ?? new List<PageObject>()).Where(x => x.LinkedNodeList.HasValue).Select(x => x.LinkedNodeList!.Value.ToString()).ToList();
            var account = appState.CustomerAccountState.GetCurrentCustomerAccount();
            var loaded = new List<NodeList>();
            foreach (var list in lists)
            {
                // The list name and SalesOrg are URI-escaped, while CustomerGroup and CustomerType
                // are inserted as their ToString text. isAdmin is written as bool.ToString, i.e.
                // True or False.
                var response = await httpClient.GetAsync(
                    $"api/pages/PageNodes/{Uri.EscapeDataString(list)}?SalesOrg={Uri.EscapeDataString(account.SalesOrg)}&CustomerGroup={account.CustomerGroup}&CustomerType={account.CustomerType}&isAdmin={isAdmin}");
                // A list whose request fails is skipped, so the other lists still render.
                if (!response.IsSuccessStatusCode)
                    continue;
                var result = await response.Content.ReadFromJsonAsync<ApiResponseResult<List<NodeList>>>();
                if (result?.Success == true && result.Result is not null)
                    loaded.AddRange(result.Result);
            }
            // Results from all lists are concatenated in request order and assigned in one step.
            nodes = loaded;
        }

        public void Dispose()
        {
            appState.CustomerAccountState.OnCustomerAccountChangedAsync -= Reload;
        }
    }
}
