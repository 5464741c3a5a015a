/*
 * Provides the admin page at /manage/nodelistseditor, which lists the top-level node lists from
 * /api/pages/nodes and lets the user create, edit, delete or open each one. LoadNodes fills
 * pageNodes, and the render tree reads that list to draw one button per root list, each wrapped in
 * a context-menu trigger that carries its node. The New List button and the menu items set
 * editingNode and open a modal editor. A confirmed result is saved by POST or PUT, and the other
 * actions navigate to separate editor pages. After each save or delete, the whole list is fetched
 * again from the server rather than patched locally.
 */
#pragma warning disable 1591

namespace TeltaZa.Client.Pages.Manage
{
    #region Using Directives

    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Blazored.Modal;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Net.Http;
    using System.Collections.Generic;
    using Microsoft.JSInterop;
    using TeltaZa.Shared.Models.DynamicPage;
    using TeltaZa.Client.Pages.Manage.Shared.DynamicPage;
    using Microsoft.AspNetCore.Components.Web;
    using System.Net.Http.Json;
    using Blazored.Modal.Services;
    using TeltaZa.Client.Pages.Manage.Shared;
    using TeltaZa.Client.Code;
    using TeltaZa.Shared.Models.General;
    using BlazorContextMenu;

    #endregion
    
    [Route("/manage/nodelistseditor")]
    [Layout(typeof(AdminLayout))]
    public class NodeListsEditor : ComponentBase
    {
        #region Dependency Injection

        [Inject] private IJSRuntime jsRuntime { get; set; } = default!;
		[Inject] private NavigationManager navigationManager { get; set; } = default!;
		[Inject] private HttpClient httpClient { get; set; } = default!;
        [Inject] private AppState appState { get; set; } = default!;
		
        #endregion
        
        /// <summary>
        /// Supplied by a modal provider higher in the component tree. OpenModal calls Show on it,
        /// so the page fails if no provider cascades a value.
        /// </summary>
        [CascadingParameter] 
        public IModalService Modal { get; set; } = default!;

        /// <summary>
        /// Holds the node passed to the modal. For an existing list this is the same object held in
        /// pageNodes, not a copy.
        /// </summary>
        private NodeList editingNode;
        /// <summary>
        /// Holds the flat list of every node returned by the API, children included. It stays null
        /// until the first successful load, and while it is null the list section is not rendered
        /// at all.
        /// </summary>
        private List<NodeList> pageNodes;

        #region Lifecycle Methods

        protected override async Task OnInitializedAsync()
        {
            // The first render happens before this await completes, so it shows only the toolbar
            // and the context menu.
            await this.LoadNodes();
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Each sequence number is tied to a fixed position in this method and is used to diff
            // renders. Inside the loop the same numbers repeat for every item, so items are
            // matched by position.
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
            __builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateNewNode));
            __builder.AddAttribute(13, "class", "btn btn-secondary form-control");
            __builder.AddContent(14, "New List");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(15, "\n\t");
            __builder.OpenElement(16, "div");
            __builder.AddAttribute(17, "class", "row");
            __builder.OpenElement(18, "div");
            __builder.AddAttribute(19, "class", "col-12");
            // A failed or empty load leaves pageNodes null, which hides the list instead of
            // rendering an empty ul.
            if (this.pageNodes != null)
            {
                __builder.OpenElement(20, "ul");
                // Exposes this editor to descendants under the name "pageEditor". IsFixed means
                // descendants are not re-rendered when the value changes, which is fine because
                // the value is always this instance.
                __builder.OpenComponent<CascadingValue<NodeListsEditor>>(21);
                __builder.AddAttribute(22, "Value", this);
                __builder.AddAttribute(23, "Name", "pageEditor");
                __builder.AddAttribute(24, "IsFixed", true);
                __builder.AddAttribute(25, "ChildContent", (RenderFragment)((__builder2) => {
                    // Only root nodes (ParentNodeID null) are listed, so child nodes in pageNodes
                    // are never drawn here.
                    foreach (var node in this.pageNodes.Where(x => x.ParentNodeID == null))
                    {
                        __builder2.OpenElement(26, "li");
                        __builder2.AddAttribute(27, "class", "nav-item");
                        __builder2.OpenComponent<ContextMenuTrigger>(28);
                        __builder2.AddAttribute(29, "MenuId", "NodeContext");
                        // The node given as Data here is what the menu handlers receive as
                        // ItemClickEventArgs.Data and cast back to NodeList.
                        __builder2.AddAttribute(30, "Data", (object)node);
                        __builder2.AddAttribute(31, "ChildContent", (RenderFragment)((__builder3) => {
                            __builder3.OpenElement(32, "button");
                            __builder3.AddAttribute(33, "class", "btn btn-link");
                            // Each foreach iteration has its own node variable, so each button's
                            // lambda targets the node it was drawn for.
                            __builder3.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditChildren(node)));
                            __builder3.AddContent(35, node.NodeTitle);
                            __builder3.CloseElement();
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                    }
                }
                ));
                __builder.CloseComponent();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(36, "\n");
            // One shared menu serves every trigger because the Id matches the MenuId given to each
            // ContextMenuTrigger above.
            __builder.OpenComponent<BlazorContextMenu.ContextMenu>(37);
            __builder.AddAttribute(38, "Id", "NodeContext");
            __builder.AddAttribute(39, "ChildContent", (RenderFragment<MenuRenderingContext>)((context) => (__builder2) => {
                __builder2.OpenComponent<Item>(40);
                // Ignores the clicked node's data, so Add New List always creates a root list, the
                // same as the New List button.
                __builder2.AddAttribute(41, "OnClick", EventCallback.Factory.Create<ItemClickEventArgs>(this, CreateNewNode));
                __builder2.AddAttribute(42, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(43, "Add New List");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(44, "\n\t");
                __builder2.OpenComponent<Seperator>(45);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(46, "\n\t");
                __builder2.OpenComponent<Item>(47);
                __builder2.AddAttribute(48, "OnClick", EventCallback.Factory.Create<ItemClickEventArgs>(this, OnEditNode));
                __builder2.AddAttribute(49, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(50, "Edit List Details");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(51, "\n\t");
                __builder2.OpenComponent<Seperator>(52);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(53, "\n\t");
                __builder2.OpenComponent<Item>(54);
                __builder2.AddAttribute(55, "OnClick", EventCallback.Factory.Create<ItemClickEventArgs>(this, OnEditPageNodes));
                __builder2.AddAttribute(56, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(57, "Edit List Nodes");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(58, "\n\t");
                __builder2.OpenComponent<Seperator>(59);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(60, "\n\t");
                __builder2.OpenComponent<Item>(61);
                __builder2.AddAttribute(62, "OnClick", EventCallback.Factory.Create<ItemClickEventArgs>(this, OnDeleteNode));
                __builder2.AddAttribute(63, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(64, "Delete List");
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }

        #endregion

        #region Methods
        
        private async Task LoadNodes()
        {
            // GetFromJsonAsync throws on a non-success status code. Callers other than
            // EditCompleteHandler do not catch that exception.
            var response = 
                await httpClient.GetFromJsonAsync<ApiResponseResult<List<NodeList>>>(
                    "/api/pages/nodes");
            // If the response is unsuccessful or has no Result, the previous pageNodes is kept,
            // and it stays null if no earlier load succeeded.
            if(response != null && response.Success && response.Result != null)
            {
                this.pageNodes = response.Result;
            }
            StateHasChanged();
        }

        private async Task CreateNewNode()
        {
            // A new list starts with ParentNodeID null and no PageNodeID set. EditCompleteHandler
            // relies on that missing ID to choose PUT rather than POST.
            this.editingNode = new NodeList { 
                ParentNodeID = null,
                LastEditedBy = this.appState.CustomerAccountState.GetCurrentCustomerAccount().Name ?? String.Empty
            };
            StateHasChanged();
            await this.OpenModal();
        }

        public async Task OnDeleteNode(ItemClickEventArgs e)
        {
            var node = (NodeList) e.Data;
            // Exact, case-sensitive title match. A list titled "Footer" is refused here before any
            // confirmation is asked.
            if(node.NodeTitle == "Footer")
            {
                await this.jsRuntime.InvokeVoidAsync("alert", "This node list cannot be deleted.");
                return;
            }
            // The browser confirm dialog blocks until answered. A false result leaves the data
            // untouched.
            var confirmation = await this.jsRuntime.InvokeAsync<bool>("confirm", "Are you sure?");
            if (!confirmation)
            {
                return;
            }
            // The response status is not checked, so the reload that follows is the only sign of
            // whether the delete took effect.
            await this.httpClient.DeleteAsync($"/api/pages/nodes/{node.PageNodeID}");
            await this.LoadNodes();
            

        }

        public async Task OnEditNode(ItemClickEventArgs e)
        {
            var node = (NodeList) e.Data;
            // Passes the live object from pageNodes, so any changes the modal makes to it show in
            // the list until the next reload.
            this.editingNode = node;
            await this.OpenModal();
        }

        private void EditCanceled()
        {
            // Clears the edit target and re-renders.
            this.editingNode = null;
            StateHasChanged();
        }

        private void OnEditPageNodes(ItemClickEventArgs e)
        {
            var node = (NodeList) e.Data;
            // Opens the child-node editor for the clicked list, using its ID as the route segment.
            this.navigationManager.NavigateTo($"/manage/nodeListEdit/{node.PageNodeID}");
        }

        private void EditChildren(NodeList node)
        {
            // A navigation-menu list with a positive MenuNodeID opens the menu editor instead. Any
            // other navigation-menu list falls through to the root check below.
            if(node.PageType == PageType.NavigationMenu)
            {
                if(node.MenuNodeID > 0)
                {
                    this.navigationManager.NavigateTo("/manage/menueditor");
                    return;
                }
                
            }
            // Every button rendered above belongs to a root node, so for them this branch always
            // runs when the menu branch did not.
            if(node.ParentNodeID == null)
            {
                this.navigationManager.NavigateTo($"manage/nodeListEdit/{node.PageNodeID}");
                return;
            }
        }

        private async void EditCompleteHandler(NodeList pageNode)
        {
            try
            {
                HttpResponseMessage saveResponse;
                // Example: a node with PageNodeID 7 is sent by POST, while a new node with ID 0 is
                // sent by PUT.
                if(pageNode.PageNodeID > 0)
                {
                    saveResponse = await this.httpClient.PostAsJsonAsync<NodeList>(
                        "/api/pages/nodes", pageNode);
                } else {
                    saveResponse = await this.httpClient.PutAsJsonAsync<NodeList>(
                        "/api/pages/nodes", pageNode);
                }
                // On failure the user sees an alert, but editingNode is still cleared and the list
                // is still reloaded.
                if(!saveResponse.IsSuccessStatusCode)
                {
                    await this.jsRuntime.InvokeVoidAsync("alert", "The list could not be saved.");
                }
                // The reload runs whether the save succeeded or not, so the page always shows what
                // the server holds.
                this.editingNode = null;
                await this.LoadNodes();
            }
            catch (Exception)
            {
                // This catch covers network errors from the save and the exception
                // GetFromJsonAsync throws during the reload.
                await this.jsRuntime.InvokeVoidAsync("alert", "The list could not be saved or reloaded.");
            }
        }

        private async Task OpenModal()
        {
            var options = new ModalOptions
            {
                Size = ModalSize.Custom,
                SizeCustomClass = "modal-eighty-eight",
                HideHeader = true,
                HideCloseButton = true
            };
            var param = new ModalParameters();
            // The key "pageNode" has to match the editor component's parameter name. A new empty
            // NodeList is sent if editingNode is null.
            param.Add("pageNode", this.editingNode ?? new NodeList());
            // Awaiting Result suspends this method until the modal is closed or cancelled.
            var result = await this.Modal.Show<NodeListItemEditComponent>("Page Node", param, options).Result;
            if(!result.Cancelled) {
                // If the modal returns data that is not a NodeList, nothing is saved.
                var node = result.Data as NodeList;
                if(node != null)
                {
                    // Not awaited, so the StateHasChanged below runs before the save finishes. The
                    // reload inside EditCompleteHandler renders again afterwards.
                    this.EditCompleteHandler(node);
                }
            }
            else if (this.editingNode?.PageNodeID > 0)
            {
                // On cancel, an existing list is reloaded, which replaces the shared object the
                // modal may have changed with the server's copy.
                await this.LoadNodes();
            }
            // Renders after both the confirmed path and the cancelled path.
            StateHasChanged();
        }

        #endregion
    }
}
