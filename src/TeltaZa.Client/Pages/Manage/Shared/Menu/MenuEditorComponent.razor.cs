/*
 * Shows an editable tree of menu nodes loaded from /api/Menu, with a button that starts a new root
 * node and a right-click context menu to edit, insert around, add children to, or delete a node.
 * Each edit action puts a new or clicked MenuNode into editingMenuNode, and OpenModal passes it to
 * MenuNodeEditComponent. A node returned from the modal is saved with POST when its ID is above
 * zero, or with PUT otherwise. Every save or delete ends in LoadMenus, which refetches the whole
 * list and keeps each node's isActive flag by matching node IDs.
 */
using System;
using TeltaZa.Client.Code;
using TeltaZa.Shared.Models.Menus;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Blazored.Modal.Services;
using Blazored.Modal;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BlazorContextMenu;
using Microsoft.JSInterop;

namespace TeltaZa.Client.Pages.Manage.Shared.Menu
{
	public class MenuEditorComponent : ComponentBase
	{
		[CascadingParameter] public IModalService Modal { get; set; }
		[Inject] IJSRuntime jsRuntime { get; set; }
		[Inject] AppState? appState { get; set; }
		[Inject] HttpClient? httpClient { get; set; } = default!;
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "container");

			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "row");
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "col-12 my-2");
			builder.OpenElement(6, "nav");
			builder.AddAttribute(7, "class", "nav justify-content-end");
			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "nav-item mx-2");
			builder.OpenElement(10, "button");
			builder.AddAttribute(11, "type", "button");
			builder.AddAttribute(12, "onclick", EventCallback.Factory.Create(this, CreateNewMenu));
			builder.AddAttribute(13, "class", "btn btn-secondary form-control");
			builder.AddContent(14, "New Menu Node");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(15, "div");
			builder.AddAttribute(16, "class", "row");
			builder.OpenElement(17, "div");
			builder.AddAttribute(18, "class", "col-12");
			// While a fetch is pending a spinner replaces the tree; if menuNodes is null nothing
			// is drawn inside the column.
			if (isLoading)
			{
				builder.AddMarkupContent(19, "<div class=\"w-100 h-100 d-flex flex-column align-items-center justify-content-center\"><div class=\"spinner-border\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>\r\n\t\t\t\t\t<p>Loading Menu Nodes...</p></div>");
			}
			else if (menuNodes != null)
			{
				builder.OpenElement(20, "ul");
				// Cascades this editor as a fixed value named "menuEditor", so nested components
				// can get it by that name without re-rendering when it changes.
				builder.OpenComponent<CascadingValue<MenuEditorComponent>>(21);
				builder.AddAttribute(22, "Value", this);
				builder.AddAttribute(23, "Name", "menuEditor");
				builder.AddAttribute(24, "IsFixed", true);
				builder.AddAttribute(25, "ChildContent", (RenderFragment)(content =>
				{
					// Only parentless nodes are listed at this level, in ascending DisplayOrder.
					var rootNodes = menuNodes
						.Where(x => !x.ParentNodeID.HasValue)
						.OrderBy(x => x.DisplayOrder);
					foreach (var rootNode in rootNodes)
					{
						content.OpenComponent<MenuNodeComponent>(0);
						content.AddAttribute(1, "menuNode", rootNode);
						content.CloseComponent();
					}
				}));
				builder.CloseComponent();
				builder.CloseElement();
			}
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();

			// Each handler below reads the clicked node from ItemClickEventArgs.Data and casts it
			// to MenuNode, so the context menu must be opened with a MenuNode as its data.
			builder.OpenComponent<ContextMenu>(26);
			builder.AddAttribute(27, "Id", "NodeContext");
			builder.AddAttribute(28, "ChildContent", (RenderFragment<MenuRenderingContext>)(context => menu =>
			{
				RenderMenuItem(menu, 0, OnEditNode, "Edit Node");
				RenderSeparator(menu, 1);
				RenderMenuItem(menu, 2, OnAddChildNode, "Add Child Node");
				RenderSeparator(menu, 3);
				RenderMenuItem(menu, 4, OnAddMenuNodeBefore, "Add Node Before");
				RenderMenuItem(menu, 5, OnAddMenuNodeAfter, "Add Node After");
				RenderSeparator(menu, 6);
				RenderMenuItem(menu, 7, OnDeleteMenuNode, "Delete Node");
			}));
			builder.CloseComponent();
		}
		/// <summary>
		/// The region gives each item its own sequence scope, so the inner sequence numbers 0 to 2
		/// can repeat for every item without clashing.
		/// </summary>
		private void RenderMenuItem(RenderTreeBuilder builder, int sequence, Func<ItemClickEventArgs, Task> onClick, string text)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<Item>(0);
			builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<ItemClickEventArgs>(this, onClick));
			builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
			builder.CloseComponent();
			builder.CloseRegion();
		}
		private static void RenderSeparator(RenderTreeBuilder builder, int sequence)
		{
			builder.OpenComponent<Seperator>(sequence);
			builder.CloseComponent();
		}
		protected override async Task OnInitializedAsync()
		{
			await LoadMenus();
		}
		bool isLoading = true;
		List<MenuNode> menuNodes = new List<MenuNode>();
		private void TraverseMenuNodes(Action<MenuNode> func)
		{
			// Always returns true, so the traversal never stops early and every reachable node is
			// visited.
			TraverseMenuNodes((n) =>
			{
				func(n);
				return true;
			});
		}
		/// <summary>
		/// Depth-first walk that uses a stack seeded with all of menuNodes and pushes each visited
		/// node's ChildNodes. A false return from func ends the whole walk, not just that branch.
		/// An empty list visits nothing.
		/// </summary>
		private void TraverseMenuNodes(Func<MenuNode, bool> func)
		{
			var q = new Stack<MenuNode>(this.menuNodes);
			while (q.Any())
			{
				var node = q.Pop();
				if (!func(node)) { break; }
				else
				{
					foreach (var n in node.ChildNodes)
					{
						q.Push(n);
					}
				}
			}
		}
		private async Task LoadMenus()
		{
			// Active flags are gathered before the list is replaced, so they can be put back
			// afterwards. For example, if nodes 3 and 7 were active, after the reload only nodes
			// with ID 3 or 7 are active and all others are cleared. On the first load the set is
			// empty and the restore is skipped.
			HashSet<int> activeNodes = new HashSet<int>();
			TraverseMenuNodes((n) =>
			{
				if (n.isActive) { activeNodes.Add(n.MenuNodeID); }
			});
			var result =
			await httpClient.GetFromJsonAsync<List<MenuNode>>("/api/Menu");
			// A null response becomes an empty list, so rendering and traversal never see null.
			menuNodes = result ?? new List<MenuNode>();
			if (activeNodes.Any())
			{
				TraverseMenuNodes((n) =>
				{
					n.isActive = activeNodes.Contains(n.MenuNodeID);
					return true;
				});
			}
			isLoading = false;
			StateHasChanged();
		}
		async Task CreateNewMenu()
		{
			// A new root node has no parent and keeps the default DisplayOrder.
			editingMenuNode = new MenuNode()
			{
				ParentNodeID = null,
				LastEditedBy = appState.CustomerAccountState.GetCurrentCustomerAccount().Name
			};
			StateHasChanged();
			await OpenModal();
		}
		public async Task OnDeleteMenuNode(ItemClickEventArgs e)
		{
			// Uses the browser confirm dialog; declining leaves everything unchanged.
			var result = await jsRuntime.InvokeAsync<bool>("confirm", "Are you sure?");
			if (!result) { return; }
			isLoading = true;
			MenuNode node = (MenuNode)e.Data;
			await httpClient.DeleteAsync($"/api/Menu/{node.MenuNodeID}");
			await LoadMenus();
		}
		MenuNode? editingMenuNode = null;
		public async Task OnEditNode(ItemClickEventArgs e)
		{
			MenuNode menuNode = (MenuNode)e.Data;
			this.editingMenuNode = menuNode;
			await OpenModal();
		}
		public async Task OnAddMenuNodeBefore(ItemClickEventArgs e)
		{
			MenuNode menuNode = (MenuNode)e.Data;
			// The new sibling takes the clicked node's DisplayOrder; a clicked order of 4 gives 4
			// here and 5 in the "after" handler.
			var index = menuNode.DisplayOrder;
			this.editingMenuNode = new MenuNode
			{
				DisplayOrder = index,
				ParentNodeID = menuNode.ParentNodeID,
				LastEditedBy = appState.CustomerAccountState.GetCurrentCustomerAccount().Name
			};
			await OpenModal();
		}
		public async Task OnAddMenuNodeAfter(ItemClickEventArgs e)
		{
			MenuNode menuNode = (MenuNode)e.Data;
			var index = menuNode.DisplayOrder + 1;
			this.editingMenuNode = new MenuNode
			{
				DisplayOrder = index,
				ParentNodeID = menuNode.ParentNodeID,
				LastEditedBy = appState.CustomerAccountState.GetCurrentCustomerAccount().Name
			};
			await OpenModal();
		}
		public async Task OnAddChildNode(ItemClickEventArgs e)
		{
			MenuNode menuNode = (MenuNode)e.Data;
			// A node with children of order 1, 2 and 5 gives the new child 6; a node without
			// children gives 1.
			var index = menuNode.ChildNodes.Count > 0 ? menuNode.ChildNodes.Max(x => x.DisplayOrder) + 1 : 1;
			this.editingMenuNode = new MenuNode
			{
				DisplayOrder = index,
				ParentNodeID = menuNode.MenuNodeID,
				LastEditedBy = appState.CustomerAccountState.GetCurrentCustomerAccount().Name
			};
			await OpenModal();
		}
		async void MenuEditCanceled()
		{
			editingMenuNode = null;
			StateHasChanged();
		}
		/// <summary>
		/// Runs synchronously up to its first HTTP await, so the loading flag on the list (for a
		/// root) or on the parent node is already set when OpenModal re-renders. The parent search
		/// stops at the first match.
		/// </summary>
		async void MenuEditCompleteHandler(MenuNode menuNode)
		{
			if (!menuNode.ParentNodeID.HasValue)
			{
				isLoading = true;
			}
			else
			{
				TraverseMenuNodes(n =>
				{
					if (n.MenuNodeID == menuNode.ParentNodeID)
					{
						n.isLoading = true;
						return false;
					}
					return true;
				});
			}
			editingMenuNode = null;
			if (menuNode.MenuNodeID > 0)
			{
				await httpClient.PostAsJsonAsync("/api/Menu", menuNode);
			}
			else
			{
				await httpClient.PutAsJsonAsync("/api/Menu", menuNode);
			}


			await LoadMenus();
		}
		async Task OpenModal()
		{
			var options = new ModalOptions()
			{
				Size = ModalSize.Custom,
				SizeCustomClass = "modal-eighty-eight",
				HideHeader = true,
				HideCloseButton = true
			};
			var parameters = new ModalParameters();
			// The parameter name must match the menuNode member on MenuNodeEditComponent, so the
			// modal receives editingMenuNode.
			parameters.Add(nameof(MenuNodeEditComponent.menuNode), this.editingMenuNode);
			var resultValue = await Modal.Show<MenuNodeEditComponent>("Menu Node", parameters, options).Result;
			if (!resultValue.Cancelled
				&& resultValue.Data is MenuNode menuNode)
			{
				MenuEditCompleteHandler(menuNode);
			}
			else if (this.editingMenuNode != null && this.editingMenuNode.MenuNodeID > 0)
			{
				await LoadMenus();
			}
			StateHasChanged();
		}
	}
}
