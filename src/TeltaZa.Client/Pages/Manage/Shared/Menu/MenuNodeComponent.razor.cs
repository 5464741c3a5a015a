using BlazorContextMenu;
using TeltaZa.Shared.Models.Menus;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Pages.Manage.Shared.Menu
{
	/// <summary>
	/// One node of the menu editor's tree: a list item whose title opens the editor's "NodeContext"
	/// menu on right-click, a toggle that expands or collapses the node (isActive), and, when
	/// expanded, its children by DisplayOrder, each again a MenuNodeComponent.
	/// </summary>
	public class MenuNodeComponent : ComponentBase
	{
		[Parameter]
		public MenuNode menuNode { get; set; } = default!;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "li");
			builder.AddAttribute(1, "class", "menu-node");
			if (menuNode.ChildNodes.Count > 0)
			{
				builder.OpenElement(2, "i");
				builder.AddAttribute(3, "role", "button");
				builder.AddAttribute(4, "class", menuNode.isActive ? "bi bi-caret-down-fill me-1" : "bi bi-caret-right-fill me-1");
				builder.AddAttribute(5, "onclick", EventCallback.Factory.Create(this, () => menuNode.isActive = !menuNode.isActive));
				builder.CloseElement();
			}
			builder.OpenComponent<ContextMenuTrigger>(6);
			builder.AddAttribute(7, "MenuId", "NodeContext");
			builder.AddAttribute(8, "Data", (object?)menuNode);
			builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
			{
				content.OpenElement(10, "span");
				content.AddAttribute(11, "class", "menu-node-title");
				content.AddAttribute(12, "title", menuNode.NodeUrl);
				content.AddContent(13, menuNode.NodeTitle);
				content.CloseElement();
			}));
			builder.CloseComponent();
			if (menuNode.isLoading)
			{
				builder.AddMarkupContent(14, "<span class=\"spinner-border spinner-border-sm ms-2\" role=\"status\"></span>");
			}
			if (menuNode.isActive && menuNode.ChildNodes.Count > 0)
			{
				builder.OpenElement(15, "ul");
				foreach (var child in menuNode.ChildNodes.OrderBy(x => x.DisplayOrder))
				{
					builder.OpenComponent<MenuNodeComponent>(16);
					builder.AddAttribute(17, "menuNode", child);
					builder.CloseComponent();
				}
				builder.CloseElement();
			}
			builder.CloseElement();
		}
	}
}
