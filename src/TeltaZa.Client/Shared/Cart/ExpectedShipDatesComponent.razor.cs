/*
 * Renders the cart's order lines as one card per distinct ship date, in ascending order. Each card
 * holds a table with one row per material number shipping on that date. Within a row, material and
 * plant come from the group's first line, while the sizes and quantities of every line in the
 * group are stacked with line breaks. Each element carries the scope attribute so that
 * component-scoped CSS applies.
 */
using TeltaZa.Shared;
using TeltaZa.Shared.Models;
using TeltaZa.Shared.Models.Orders;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace TeltaZa.Client.Shared.Cart
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Net.Http;
	using System.Net.Http.Json;
	using System.Threading.Tasks;
	using Microsoft.AspNetCore.Components;
	using Microsoft.AspNetCore.Components.Rendering;
	using Code;
	
	public class ExpectedShipDatesComponent : ComponentBase
	{
		/// <summary>
		/// Added as a bare attribute to every element. The header markup literal repeats the same
		/// value, so both must change together.
		/// </summary>
		private const string CssScope = "b-ajvju4nt31";

		/// <summary>
		/// EditorRequired only produces a tooling warning, so a null list still reaches
		/// BuildRenderTree and fails at the first Select.
		/// </summary>
		[Parameter, EditorRequired]
		public List<ExtranetOrderLine> OrderLines { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Ship dates that differ only in time of day are distinct here, so they give separate
			// cards with the same date heading.
			var shipDates = OrderLines.Select(x => x.ShipDate).Distinct().OrderBy(x => x);
			foreach (var shipDate in shipDates)
			{
				builder.OpenElement(0, "div");
				builder.AddAttribute(1, "class", "card");
				builder.AddAttribute(2, CssScope);

				builder.OpenElement(3, "div");
				builder.AddAttribute(4, "class", "card-header text-start");
				builder.AddAttribute(5, CssScope);
				builder.AddContent(6, "Shipping on ");
				builder.AddContent(7, shipDate.Date.ToShortDateString());
				builder.CloseElement();

				builder.OpenElement(8, "table");
				builder.AddAttribute(9, "class", "table table-condensed");
				builder.AddAttribute(10, CssScope);
				builder.AddMarkupContent(11,
					"<thead b-ajvju4nt31><th b-ajvju4nt31>Material</th>" +
					"<th b-ajvju4nt31>Plant</th>" +
					"<th b-ajvju4nt31>Size</th>" +
					"<th b-ajvju4nt31>Qty</th></thead>");

				builder.OpenElement(12, "tbody");
				builder.AddAttribute(13, CssScope);

				// Grouping keeps the order in which material numbers first appear. For example,
				// lines A/size 10, A/size 12 and B/size 10 on one date give row A with sizes
				// "10<br>12", then row B.
				var materialGroups = OrderLines.Where(x => x.ShipDate == shipDate).GroupBy(x => x.ItemMaterialNumber);
				foreach (var group in materialGroups)
				{
					var firstLine = group.First();

					builder.OpenElement(14, "tr");
					builder.AddAttribute(15, CssScope);

					builder.OpenElement(16, "td");
					builder.AddAttribute(17, CssScope);
					builder.AddContent(18, firstLine.ItemMaterialNumber);
					builder.CloseElement();

					builder.OpenElement(19, "td");
					builder.AddAttribute(20, CssScope);
					builder.AddContent(21, firstLine.Plant.ToPlantName());
					builder.CloseElement();

					builder.OpenElement(22, "td");
					builder.AddAttribute(23, CssScope);
					// MarkupString inserts the joined text as raw HTML instead of encoding it,
					// which is what makes the br separators render as line breaks.
					builder.AddContent(24, new MarkupString(string.Join("<br>", group.Select(x => x.ItemSize).ToArray())));
					builder.CloseElement();

					builder.OpenElement(25, "td");
					builder.AddAttribute(26, CssScope);
					// Quantities are joined in the same group order as sizes, so the nth quantity
					// sits beside the nth size.
					builder.AddContent(27, new MarkupString(string.Join("<br>", group.Select(x => x.Quantity).ToArray())));
					builder.CloseElement();

					builder.CloseElement();
				}

				// Closes tbody, table and the card div, in that order.
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
			}
		}

		protected override async Task OnInitializedAsync()
		{
			
		}
	}
}
