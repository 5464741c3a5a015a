/*
 * Renders an admin page that lists a page's nodes and lets the user create, edit, insert, nest and
 * delete them through a context menu and a modal editor. On initialization LoadNodes fetches the
 * node list for PageId from the API into pageNodes, and each change ends by reloading that list so
 * the view matches the server. The menu handlers build or pick a NodeList and store it in the
 * shared editingNode field. OpenModal then shows NodeListItemEditComponent with it, and a
 * confirmed result goes to EditCompleteHandler, which saves and reloads.
 */
using System.Linq;
using System.Net.Http.Json;
using Microsoft.JSInterop;

namespace TeltaZa.Client.Pages.Manage.Shared.DynamicPage {
    [global::Microsoft.AspNetCore.Components.Layout(typeof(AdminLayout))]
    [global::Microsoft.AspNetCore.Components.Route("/manage/nodeListEdit/{PageId:int}")]
    public class NodeListEditComponent : global::Microsoft.AspNetCore.Components.ComponentBase {
        /// <summary>
        /// Node being created or edited. The handlers set it before OpenModal reads it, and it is
        /// cleared after a save.
        /// </summary>
        private global::TeltaZa.Shared.Models.DynamicPage.NodeList editingNode;
        /// <summary>
        /// Top-level nodes for the page as last loaded. It stays null until a load succeeds, which
        /// keeps the list markup from rendering.
        /// </summary>
        private System.Collections.Generic.List<global::TeltaZa.Shared.Models.DynamicPage.NodeList> pageNodes;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "container");

            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "row");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "col-12 my-2");
            __builder.OpenElement(6, "nav");
            __builder.AddAttribute(7, "class", "nav justify-content-end");
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", "nav-item mx-2");
            __builder.OpenElement(10, "button");
            __builder.AddAttribute(11, "type", "button");
            // Starts a new top-level node for this page.
            __builder.AddAttribute(12, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CreateNewNode));
            __builder.AddAttribute(13, "class", "btn btn-secondary form-control");
            __builder.AddContent(14, "New Node");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(16, "div");
            __builder.AddAttribute(17, "class", "row");
            __builder.OpenElement(18, "div");
            __builder.AddAttribute(19, "class", "col-12");
            if (pageNodes != null) {
                __builder.OpenElement(20, "ul");
                // Cascades this component under the name NodeEditor to every NodeComponent below
                // it. IsFixed tells Blazor the value never changes, so children are not
                // re-rendered because of it.
                __builder.OpenComponent<global::Microsoft.AspNetCore.Components.CascadingValue<NodeListEditComponent>>(21);
                __builder.AddAttribute(22, "Value", this);
                __builder.AddAttribute(23, "Name", "NodeEditor");
                __builder.AddAttribute(24, "IsFixed", true);
                __builder.AddAttribute(25, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)(nodesBuilder => {
                    foreach (var pageNode in pageNodes) {
                        nodesBuilder.OpenComponent<NodeComponent>(26);
                        nodesBuilder.AddAttribute(27, "Node", pageNode);
                        nodesBuilder.CloseComponent();
                    }
                }));
                __builder.CloseComponent();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.CloseElement();

            // One context menu, with the id NodeEditContext, is shared by all nodes. Each handler
            // casts the clicked item's Data to NodeList, so whatever opens the menu must supply
            // the node as its data or the cast throws.
            __builder.OpenComponent<global::BlazorContextMenu.ContextMenu>(29);
            __builder.AddAttribute(30, "Id", "NodeEditContext");
            // The region numbers are spaced apart so each item gets its own range of sequence
            // numbers in this builder.
            __builder.AddAttribute(31, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment<global::BlazorContextMenu.MenuRenderingContext>)(context => menuBuilder => {
                AddMenuItem(menuBuilder, 32, "Edit Node", OnEditNode);
                AddMenuSeparator(menuBuilder, 37);
                AddMenuItem(menuBuilder, 39, "Add Child Node", OnAddChildNode);
                AddMenuSeparator(menuBuilder, 44);
                AddMenuItem(menuBuilder, 46, "Add Node Before", OnAddNodeBefore);
                AddMenuItem(menuBuilder, 51, "Add Node After", OnAddNodeAfter);
                AddMenuSeparator(menuBuilder, 56);
                AddMenuItem(menuBuilder, 58, "Delete Node", OnDeleteNode);
            }));
            __builder.CloseComponent();
        }

        /// <summary>
        /// Emits one context-menu item wired to the given handler. Wrapping it in a region gives it
        /// a private sequence-number scope, so the fixed numbers 0 to 3 used here can repeat across
        /// items without confusing Blazor's diff.
        /// </summary>
        private void AddMenuItem(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int region, string text, global::System.Func<global::BlazorContextMenu.ItemClickEventArgs, global::System.Threading.Tasks.Task> handler) {
            builder.OpenRegion(region);
            builder.OpenComponent<global::BlazorContextMenu.Item>(0);
            builder.AddAttribute(1, "OnClick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::BlazorContextMenu.ItemClickEventArgs>(this, handler));
            builder.AddAttribute(2, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)(textBuilder => textBuilder.AddContent(3, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private static void AddMenuSeparator(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence) {
            builder.OpenComponent<global::BlazorContextMenu.Seperator>(sequence);
            builder.CloseComponent();
        }

        /// <summary>
        /// Supplied as a cascading parameter; OpenModal uses it to show the editor.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.CascadingParameterAttribute]
        public Blazored.Modal.Services.IModalService Modal { get; set; }
        [global::Microsoft.AspNetCore.Components.ParameterAttribute]
        public int PageId { get; set; }
        protected override async global::System.Threading.Tasks.Task OnInitializedAsync() {
            await LoadNodes();
        }
        /// <summary>
        /// Fetches the page's nodes. If the response is missing, unsuccessful or has no result, the
        /// previous list is kept. GetFromJsonAsync throws on a non-success status code, so callers
        /// see HTTP failures as exceptions.
        /// </summary>
        private async global::System.Threading.Tasks.Task LoadNodes() {
            var apiResponse = await httpClient.GetFromJsonAsync<global::TeltaZa.Shared.Models.General.ApiResponseResult<System.Collections.Generic.List<global::TeltaZa.Shared.Models.DynamicPage.NodeList>>>("/api/pages/nodes/" + PageId, default(global::System.Threading.CancellationToken));
            if (apiResponse != null && apiResponse.Success && apiResponse.Result != null) {
                pageNodes = apiResponse.Result;
            }
            // Needed because this method also runs after awaited calls inside menu and modal
            // callbacks.
            StateHasChanged();
        }
        /// <summary>
        /// ParentNodeID is set to PageId, so new top-level nodes hang off the page id. The editor
        /// name falls back to an empty string when the account name is null.
        /// </summary>
        private async global::System.Threading.Tasks.Task CreateNewNode() {
            editingNode = new global::TeltaZa.Shared.Models.DynamicPage.NodeList() {
                ParentNodeID = PageId,
                LastEditedBy = appState.CustomerAccountState.GetCurrentCustomerAccount()
                .Name ?? string.Empty
            };
            StateHasChanged();
            await OpenModal();
        }
        /// <summary>
        /// Asks through the browser's confirm dialog; choosing cancel leaves everything untouched.
        /// </summary>
        public async global::System.Threading.Tasks.Task OnDeleteNode(global::BlazorContextMenu.ItemClickEventArgs e) {
            if (!await jsRuntime.InvokeAsync<bool>("confirm", "Are you sure?")) {
                return;
            }
            var node = (global::TeltaZa.Shared.Models.DynamicPage.NodeList)e.Data;
            var httpResponse = await httpClient.DeleteAsync("/api/pages/nodes/" + node.PageNodeID);
            // Reloads whatever the delete returned; the response is not inspected.
            await LoadNodes();
        }
        public async global::System.Threading.Tasks.Task OnEditNode(global::BlazorContextMenu.ItemClickEventArgs e) {
            var node = (global::TeltaZa.Shared.Models.DynamicPage.NodeList)e.Data;
            editingNode = node;
            await OpenModal();
        }
        /// <summary>
        /// Inserts a sibling in the clicked node's slot. Every sibling whose DisplayOrder is at or
        /// above the clicked node's is bumped by one and saved at once, before the modal opens.
        /// Example: with siblings 1, 2, 3 and a click on 2, they become 1, 3, 4 and the new node
        /// gets 2.
        /// </summary>
        public async global::System.Threading.Tasks.Task OnAddNodeBefore(global::BlazorContextMenu.ItemClickEventArgs e) {
            var node = (global::TeltaZa.Shared.Models.DynamicPage.NodeList)e.Data;
            var newNodeDisplayOrder = node.DisplayOrder;
            global::TeltaZa.Shared.Models.DynamicPage.NodeList parentNode = null;
            var parentNodeLevelResponse = await httpClient.GetFromJsonAsync<global::TeltaZa.Shared.Models.General.ApiResponseResult<global::TeltaZa.Shared.Models.DynamicPage.NodeList>>("/api/pages/node/" + node.ParentNodeID);
            if (parentNodeLevelResponse != null && parentNodeLevelResponse.Success && parentNodeLevelResponse.Result != null) {
                parentNode = parentNodeLevelResponse.Result;
            }
            // The null-conditional makes this false when the parent could not be loaded, so no
            // siblings are shifted.
            if (parentNode?.ChildNodes.Count > 0) {
                foreach (var parentNodeChildNode in parentNode.ChildNodes.Where(x => x.DisplayOrder >= node.DisplayOrder)) {
                    parentNodeChildNode.DisplayOrder++;
                    await httpClient.PostAsJsonAsync("/api/pages/nodes", parentNodeChildNode);
                }
            }
            // The new node takes the clicked node's former order and parent. It is not saved until
            // the editor returns it.
            editingNode = new global::TeltaZa.Shared.Models.DynamicPage.NodeList() {
                DisplayOrder = newNodeDisplayOrder,
                ParentNodeID = node.ParentNodeID,
                LastEditedBy = appState.CustomerAccountState.GetCurrentCustomerAccount()
                .Name ?? string.Empty
            };
            await OpenModal();
        }
        /// <summary>
        /// Works like OnAddNodeBefore, but only siblings strictly after the clicked node move.
        /// Example: with siblings 1, 2, 3 and a click on 2, they become 1, 2, 4 and the new node
        /// gets 3.
        /// </summary>
        public async global::System.Threading.Tasks.Task OnAddNodeAfter(global::BlazorContextMenu.ItemClickEventArgs e) {
            var node = (global::TeltaZa.Shared.Models.DynamicPage.NodeList)e.Data;
            var newNodeDisplayOrder = node.DisplayOrder + 1;
            global::TeltaZa.Shared.Models.DynamicPage.NodeList parentNode = null;
            var parentNodeLevelResponse = await httpClient.GetFromJsonAsync<global::TeltaZa.Shared.Models.General.ApiResponseResult<global::TeltaZa.Shared.Models.DynamicPage.NodeList>>("/api/pages/node/" + node.ParentNodeID);
            if (parentNodeLevelResponse != null && parentNodeLevelResponse.Success && parentNodeLevelResponse.Result != null) {
                parentNode = parentNodeLevelResponse.Result;
            }
            if (parentNode?.ChildNodes.Count > 0) {
                foreach (var parentNodeChildNode in parentNode.ChildNodes.Where(x => x.DisplayOrder > node.DisplayOrder)) {
                    parentNodeChildNode.DisplayOrder++;
                    await httpClient.PostAsJsonAsync("/api/pages/nodes", parentNodeChildNode);
                }
            }
            editingNode = new global::TeltaZa.Shared.Models.DynamicPage.NodeList() {
                DisplayOrder = newNodeDisplayOrder,
                ParentNodeID = node.ParentNodeID,
                LastEditedBy = appState.CustomerAccountState.GetCurrentCustomerAccount()
                .Name ?? string.Empty
            };
            await OpenModal();
        }
        /// <summary>
        /// Appends a child after the clicked node's existing children, using the children already
        /// loaded on that node rather than fetching anything. Example: child orders 1 and 4 give 5,
        /// and no children give 1.
        /// </summary>
        public async global::System.Threading.Tasks.Task OnAddChildNode(global::BlazorContextMenu.ItemClickEventArgs e) {
            var node = (global::TeltaZa.Shared.Models.DynamicPage.NodeList)e.Data;
            var newNodeDisplayOrder = (node.ChildNodes.Count > 0 ? node.ChildNodes.Max(x => x.DisplayOrder) + 1 : 1);
            editingNode = new global::TeltaZa.Shared.Models.DynamicPage.NodeList() {
                DisplayOrder = newNodeDisplayOrder,
                ParentNodeID = node.PageNodeID,
                LastEditedBy = appState.CustomerAccountState.GetCurrentCustomerAccount()
                .Name ?? string.Empty
            };
            await OpenModal();
        }
        private void EditCanceled() {
            editingNode = null;
            StateHasChanged();
        }
        /// <summary>
        /// Chooses the verb by id: a positive PageNodeID means an existing node sent with POST,
        /// otherwise a new node sent with PUT. A non-success status shows an alert but still clears
        /// editingNode and reloads. As async void it is not awaited by OpenModal, so its own
        /// LoadNodes call repaints the list once the save completes. Exceptions are caught here
        /// because they cannot reach a caller.
        /// </summary>
        private async void EditCompleteHandler(global::TeltaZa.Shared.Models.DynamicPage.NodeList pageNode) {
            try {
                global::System.Net.Http.HttpResponseMessage saveResponse;
                if (pageNode.PageNodeID > 0) {
                    saveResponse = await httpClient.PostAsJsonAsync("/api/pages/nodes", pageNode);
                }
                else {
                    saveResponse = await httpClient.PutAsJsonAsync("/api/pages/nodes", pageNode);
                }
                if (!saveResponse.IsSuccessStatusCode) {
                    await jsRuntime.InvokeVoidAsync("alert", "The list could not be saved.");
                }
                editingNode = null;
                await LoadNodes();
            }
            catch (global::System.Exception) {
                await jsRuntime.InvokeVoidAsync("alert", "The list could not be saved or reloaded.");
            }
        }
        /// <summary>
        /// Shows the editor with editingNode, or with an empty NodeList when none is set, and waits
        /// until the modal closes.
        /// </summary>
        private async System.Threading.Tasks.Task OpenModal() {
            var options = new Blazored.Modal.ModalOptions() {
                Size = Blazored.Modal.ModalSize.Custom,
                SizeCustomClass = "modal-eighty-eight",
                HideHeader = true,
                HideCloseButton = true
            };
            var parameters = new Blazored.Modal.ModalParameters();
            parameters.Add("pageNode", editingNode ?? new TeltaZa.Shared.Models.DynamicPage.NodeList());
            var result = await Modal.Show<NodeListItemEditComponent>("Page Node", parameters, options).Result;
            // A confirmed result is saved only when its data is a NodeList; any other data is
            // ignored.
            if (!result.Cancelled) {
                if (result.Data is global::TeltaZa.Shared.Models.DynamicPage.NodeList updatedData) {
                    EditCompleteHandler(updatedData);
                }
            }
            else if (editingNode?.PageNodeID > 0) {
                await LoadNodes();
            }
            // Repaints after the modal closes. This can run before a save started from
            // EditCompleteHandler has finished.
            StateHasChanged();
        }
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private global::Microsoft.JSInterop.IJSRuntime jsRuntime { get; set; }
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private global::System.Net.Http.HttpClient httpClient { get; set; }
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private global::TeltaZa.Client.Code.AppState appState { get; set; }
    }
}
