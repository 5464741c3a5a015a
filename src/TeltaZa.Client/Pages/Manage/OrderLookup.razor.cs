/*
 * An admin page that searches orders through the orders API, filters the results by status on the
 * client, and lists them in a table; clicking a row opens that order in a details modal. Its
 * render tree is built by hand. Search requires a non-empty term, fetches matching headers into
 * Orders, then calls FilterProcessed to derive FilteredOrders, the list the table renders.
 * Changing the status selector reruns only FilterProcessed on the orders already fetched. Shared
 * fields hold the search field, term and status filter, and the loading flag drives a spinner.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using TeltaZa.Client.Pages.Manage.Shared;
using TeltaZa.Client.Pages.Manage.Shared.Tools;
using TeltaZa.Shared.Enums.Orders;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Orders;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;

namespace TeltaZa.Client.Pages.Manage
{
	[Layout(typeof(AdminLayout))]
	[Route("/manage/orderlookup")]
	public class OrderLookup : ComponentBase
	{
		[Inject] private HttpClient httpClient { get; set; }
		[CascadingParameter] public IModalService Modal { get; set; }

		[Inject] private IToastService toastService { get; set; }

		/// <summary>
		/// Maps each search field to its label in the field selector; the chosen key is sent to the
		/// API as SearchBy, and OrderSearchType.None is labelled All.
		/// </summary>
		private Dictionary<OrderSearchType, string> searchOptions = new()
		{
			{ OrderSearchType.ExtranetOrderReferenceNo, "Web Reference Number" },
			{ OrderSearchType.OriginatingOrderNo, "PO #" },
			{ OrderSearchType.SoldTo, "Sold To" },
			{ OrderSearchType.CartID, "Cart ID" },
			{ OrderSearchType.AccountID, "Account ID" },
			{ OrderSearchType.None, "All" },

		};

		private string searchTerm = "";

		/// <summary>
		/// Keys are compared with OrderStatus in FilterProcessed; 0 means no status filter and is
		/// also the default value of processed.
		/// </summary>
		private Dictionary<int, string> processOptions = new()
		{
			{ 100, "Not Processed" },
			{ 200, "Processed" },
			{ 0, "All" },
		};

		/// <summary>
		/// Orders holds the last successful search result and FilteredOrders is the subset the
		/// table shows, so refiltering needs no new request.
		/// </summary>
		private List<ExtranetOrderHeader> Orders = new();
		private List<ExtranetOrderHeader> FilteredOrders = new();
		private OrderSearchType searchBy;
		private int processed;

		/// <summary>
		/// Only toggles the spinner's visibility; it is not checked before starting another search.
		/// </summary>
		private bool loading;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "container");

			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "row text-end mb-3");
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "row");

			// Search field selector
			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "col-auto");
			builder.OpenElement(8, "select");
			builder.AddAttribute(9, "class", "form-select");
			// Changing the field selector immediately reruns Search; the oninput binder below
			// writes searchBy, and because a select fires input before change, Search sees the new
			// field.
			builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
			builder.AddAttribute(11, "value", BindConverter.FormatValue(searchBy));
			builder.AddAttribute(12, "oninput", EventCallback.Factory.CreateBinder<OrderSearchType>(this, value => searchBy = value, searchBy));
			builder.SetUpdatesAttributeName("value");
			foreach (var (optionValue, optionText) in searchOptions)
			{
				builder.OpenElement(13, "option");
				builder.AddAttribute(14, "value", optionValue);
				builder.AddContent(15, optionText);
				builder.CloseElement();
			}
			builder.CloseElement();
			builder.CloseElement();

			// Search term
			builder.OpenElement(16, "div");
			builder.AddAttribute(17, "class", "col");
			builder.OpenElement(18, "input");
			builder.AddAttribute(19, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, Enter));
			builder.AddAttribute(20, "class", "form-control");
			builder.AddAttribute(21, "type", "text");
			builder.AddAttribute(22, "placeholder", "Type to search...");
			builder.AddAttribute(23, "value", BindConverter.FormatValue(searchTerm));
			// The binder updates searchTerm on every keystroke, so when Enter is pressed Search
			// already sees the full typed text.
			builder.AddAttribute(24, "oninput", EventCallback.Factory.CreateBinder(this, value => searchTerm = value, searchTerm));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.CloseElement();

			// Processed filter
			builder.OpenElement(25, "div");
			builder.AddAttribute(26, "class", "col-auto");
			builder.OpenElement(27, "select");
			builder.AddAttribute(28, "class", "form-select");
			// Changing the status selector only reapplies the filter to Orders; processed is set
			// by the oninput binder before this change handler runs.
			builder.AddAttribute(29, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, FilterProcessed));
			builder.AddAttribute(30, "value", BindConverter.FormatValue(processed));
			builder.AddAttribute(31, "oninput", EventCallback.Factory.CreateBinder(this, value => processed = value, processed));
			builder.SetUpdatesAttributeName("value");
			foreach (var (optionValue, optionText) in processOptions)
			{
				builder.OpenElement(32, "option");
				builder.AddAttribute(33, "value", optionValue);
				builder.AddContent(34, optionText);
				builder.CloseElement();
			}
			builder.CloseElement();
			builder.CloseElement();

			// Search button
			builder.OpenElement(35, "div");
			builder.AddAttribute(36, "class", "col");
			builder.OpenElement(37, "button");
			builder.AddAttribute(38, "type", "button");
			builder.AddAttribute(39, "class", "btn btn-primary property-row float-end");
			builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Search));
			builder.AddContent(41, "Search");
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();

			// Results
			builder.OpenElement(42, "table");
			builder.AddAttribute(43, "class", "table table-striped");
			builder.AddMarkupContent(44, "<thead><tr><th class=\"col\">Web Reference #</th>\n                <th class=\"col\">Ship Name</th>\n                <th class=\"col\">Account ID</th>\n                <th class=\"col\">Cart ID</th>\n                <th class=\"col\">Sold To</th>\n                <th class=\"col\">Date Submitted</th>\n                <th class=\"col\">Items</th>                \n                <th class=\"col\">Order Status</th></tr></thead>");
			builder.OpenElement(45, "tbody");
			// With no orders the tbody is rendered empty, with no placeholder row.
			if (FilteredOrders.Count() > 0)
			{
				foreach (var header in FilteredOrders)
				{
					builder.OpenElement(46, "tr");
					// The lambda captures the header of this iteration, so each row opens its own
					// order by ExtranetOrderReferenceNo.
					builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewOrder(header.ExtranetOrderReferenceNo)));
					builder.AddAttribute(48, "role", "button");

					builder.OpenElement(49, "td");
					builder.AddAttribute(50, "class", "col");
					builder.AddContent(51, header.ShipCustomerReference);
					builder.CloseElement();

					builder.OpenElement(52, "td");
					builder.AddAttribute(53, "class", "col");
					builder.AddContent(54, header.ShipName);
					builder.CloseElement();

					builder.OpenElement(55, "td");
					builder.AddAttribute(56, "class", "col");
					builder.AddContent(57, header.AccountID);
					builder.CloseElement();

					builder.OpenElement(58, "td");
					builder.AddAttribute(59, "class", "col");
					builder.AddContent(60, header.CartID);
					builder.CloseElement();

					builder.OpenElement(61, "td");
					builder.AddAttribute(62, "class", "col");
					builder.AddContent(63, header.SoldTo);
					builder.CloseElement();

					builder.OpenElement(64, "td");
					builder.AddAttribute(65, "class", "col");
					builder.AddContent(66, header.DateSubmitted);
					builder.CloseElement();

					builder.OpenElement(67, "td");
					builder.AddAttribute(68, "class", "col");
					builder.AddContent(69, header.LineCount);
					builder.CloseElement();

					builder.OpenElement(70, "td");
					builder.AddAttribute(71, "class", "col");
					builder.AddContent(72, header.OrderStatus);
					builder.CloseElement();

					builder.CloseElement();
				}
			}
			builder.CloseElement();
			builder.CloseElement();

			// Loading indicator
			builder.OpenElement(73, "div");
			builder.AddAttribute(74, "class", "d-flex justify-content-center");
			builder.OpenElement(75, "span");
			// The invisible class hides the spinner but keeps its space, so the layout does not
			// shift when loading toggles.
			builder.AddAttribute(76, "class", "spinner-border spinner-border " + (loading ? "" : "invisible"));
			builder.AddAttribute(77, "role", "status");
			builder.AddAttribute(78, "aria-hidden", "true");
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
		}

		private async Task Search()
		{
			// Clearing the table and rendering before the await makes the spinner and empty table
			// appear while the request is pending.
			loading = true;
			FilteredOrders = new List<ExtranetOrderHeader>();
			StateHasChanged();
			if (!string.IsNullOrEmpty(searchTerm))
			{

				// The term is escaped for the query string, and searchBy is interpolated as its
				// enum name, e.g. SearchBy=SoldTo.
				var sendFilter = await httpClient.GetFromJsonAsync<ApiResponseResult<List<ExtranetOrderHeader>>>($"/api/Orders/OrdersSearch?SearchTerm={Uri.EscapeDataString(searchTerm)}&SearchBy={searchBy}");

				// On a null or unsuccessful response Orders is emptied and an error is shown.
				if (sendFilter != null && sendFilter.Success && sendFilter.Result != null)
				{
					Orders = sendFilter.Result;

				}
				else
				{
					Orders = new List<ExtranetOrderHeader>();
					toastService.ShowError("Search failed");
				}
				// Applies the current status filter to the new results so the table matches the
				// selector.
				FilterProcessed();

			}
			else
			{
				// With an empty term no request is made and Orders keeps the previous results, but
				// FilteredOrders was already cleared, so the table stays empty.
				toastService.ShowError("Please enter search parameters");
			}
			// The render that hides the spinner comes after this handler's task completes, when
			// the event callback re-renders the component.
			loading = false;
		}

		private async Task Enter(KeyboardEventArgs e)
		{
			// Both the main Enter key and the keypad Enter start a search; other keys do nothing.
			if (e.Code == "Enter" || e.Code == "NumpadEnter")
			{
				await Search();
			}
		}
		private void ViewOrder(decimal OrderNumber)
		{
			var parameters = new ModalParameters();
			parameters.Add("OrderNumber", OrderNumber);
			var options = new ModalOptions()
			{
				Size = ModalSize.Custom,
				SizeCustomClass = "modal-eighty-eight"
			};

			// Uses the cascading modal service, which must be provided by an ancestor for Modal to
			// be non-null.
			Modal.Show<OrderDetailsComponent>("Order Details", parameters, options);
		}

		private void FilterProcessed()
		{
			if (processed > 0)
			{
				// E.g. processed 200 keeps only orders whose OrderStatus is 200; 100 keeps those
				// with 100.
				FilteredOrders = Orders.Where(x => x.OrderStatus == processed).ToList();
			}
			else
			{
				// For All, FilteredOrders is the same list instance as Orders, not a copy.
				FilteredOrders = Orders;
			}

		}
	}
}
