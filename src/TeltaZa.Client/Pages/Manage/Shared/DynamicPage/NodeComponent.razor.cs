/*
 * Renders one node of a NodeList tree as an li whose link sits inside a ContextMenuTrigger for
 * menu "NodeEditContext", with the node passed as the trigger's Data. Child nodes are rendered
 * recursively as nested NodeComponent instances inside a ul, sorted by DisplayOrder.
 */
using BlazorContextMenu;
using TeltaZa.Shared.Models.DynamicPage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Pages.Manage.Shared.DynamicPage
{
	public class NodeComponent : ComponentBase
	{
		[CascadingParameter(Name ="NodeEditor")]
		public NodeListEditComponent? NodeEditor { get; set; }
		[Parameter]
		public NodeList? Node { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "li");
			builder.AddAttribute(1, "class", "nav-item");
			builder.OpenComponent<ContextMenuTrigger>(2);
			builder.AddAttribute(3, "MenuId", "NodeEditContext");
			builder.AddAttribute(4, "Data", (object?)Node);
			builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
			{
				content.OpenElement(6, "a");
				content.AddAttribute(7, "type", "button");
				content.AddAttribute(8, "class", "btn-link-cb-primary");
				content.AddAttribute(9, "href", Node.NodeUrl);
				content.AddContent(10, Node.NodeTitle);
				content.CloseElement();
			}));
			builder.CloseComponent();
			// A ul is emitted only when there are children, so leaf nodes produce no empty list.
			if (Node.ChildNodes.Count > 0)
			{
				builder.OpenElement(11, "ul");
				foreach (var child in Node.ChildNodes.OrderBy(x => x.DisplayOrder))
				{
					// Each child gets its own NodeComponent, so the recursion goes as deep as the
					// tree does.
					builder.OpenComponent<NodeComponent>(12);
					builder.AddAttribute(13, "Node", child);
					builder.CloseComponent();
				}
				builder.CloseElement();
			}
			builder.CloseElement();
		}
	}
}
