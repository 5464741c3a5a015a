/*
 * Admin page that lists order reasons from the API, lets the user narrow them by a text search and
 * a date-status choice, and opens a modal form to add or edit one. LoadOrderReasons fills
 * OrderReasons from the server and then runs Search, which rebuilds FilteredOrderReasons. The
 * table only ever renders FilteredOrderReasons, so any change to OrderReasons has to be followed
 * by Search. Add, edit and delete each call the API and then reload the whole list rather than
 * patching it locally. The filter and sortBy fields are bound to the two inputs and read by
 * Search.
 */
using System.Net.Http.Json;
using BlazorContextMenu;
using TeltaZa.Shared;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Orders;
using Microsoft.AspNetCore.Components;
using Microsoft.FeatureManagement;
using Blazored.LocalStorage;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TeltaZa.Client.Pages.Manage;
using TeltaZa.Client.Pages.Manage.Shared;
using TeltaZa.Client.Services;
using TeltaZa.Client.Pages.Manage.Shared.DynamicPage;
using TeltaZa.Shared.Models.DynamicPage;
using System.Linq;
using BlazorInputMask;
using Microsoft.AspNetCore.Components.Routing;
using Blazored.Modal.Services;
using Blazored.Modal;
using Microsoft.AspNetCore.Http;
using Blazored.Toast.Services;
using Blazored.Toast;
using Microsoft.AspNetCore.WebUtilities;
using System.Web;

namespace TeltaZa.Client.Pages.Manage {
    [Route("/manage/orderreasoneditor")]
    [Layout(typeof(AdminLayout))]
    public class OrderReasonEditor : ComponentBase{
        [Inject] private HttpClient httpClient { get; set; }
        [CascadingParameter] public IModalService Modal { get; set; }

        /// <summary>
        /// Holds the full list from the last successful load. Its count decides whether the table
        /// shows the loading row or the filtered rows.
        /// </summary>
        private List<OrderReason> OrderReasons = new List<OrderReason>();
        /// <summary>
        /// Subset of OrderReasons that the table renders. Search rebuilds it as a new list each
        /// time and never edits it in place.
        /// </summary>
        private List<OrderReason> FilteredOrderReasons = new List<OrderReason>();

        private string filter = "";
        private string sortBy = "All";

        /// <summary>
        /// Keys must match the case labels in Search. A key not handled there, such as All, applies
        /// no date filter.
        /// </summary>
        private Dictionary<string, string> sortOptions = new Dictionary<string, string> {
            { "All", "All" },
            { "Active", "Active" },
            { "Expired", "Expired" },
            { "Future", "Future" }
        };
        private PermissionPreset Perms { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row text-end mb-3");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col");
            builder.OpenElement(6, "button");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddOrderReason));
            builder.AddAttribute(8, "class", "btn btn-sm btn-info ms-auto");
            builder.AddContent(9, "Add Order Reason");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n\t");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row text-end mb-3");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-xs-12 col-sm-6");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "col-auto");
            builder.OpenElement(17, "input");
            // onkeyup runs Search after each keystroke. The browser raises input before keyup, so
            // the binder on oninput below has already stored the new text in filter when Search
            // reads it.
            builder.AddAttribute(18, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, Search));
            builder.AddAttribute(19, "class", "form-control");
            builder.AddAttribute(20, "type", "text");
            builder.AddAttribute(21, "placeholder", "Type to search...");
            builder.AddAttribute(22, "value", BindConverter.FormatValue(filter));
            builder.AddAttribute(23, "oninput", EventCallback.Factory.CreateBinder(this, newValue => filter = newValue, filter));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(24, "\n\t\t");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "col-xs-12 col-sm-6");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "row");
            builder.AddMarkupContent(29, "<div class=\"col-auto p-2\">Sort By:</div>\n\t\t\t\t");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "col-auto");
            builder.OpenElement(32, "select");
            builder.AddAttribute(33, "class", "form-select");
            // Same pairing as the search box: the oninput binder sets sortBy before change fires
            // and calls Search.
            builder.AddAttribute(34, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
            builder.AddAttribute(35, "value", BindConverter.FormatValue(sortBy));
            builder.AddAttribute(36, "oninput", EventCallback.Factory.CreateBinder(this, newValue => sortBy = newValue, sortBy));
            builder.SetUpdatesAttributeName("value");
            foreach (var (key, label) in sortOptions) {
                builder.OpenElement(37, "option");
                builder.AddAttribute(38, "value", key);
                builder.AddContent(39, label);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(40, "\n");

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "container");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "row");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "col");
            builder.OpenElement(47, "table");
            builder.AddAttribute(48, "class", "table");
            builder.AddMarkupContent(49, "<thead><tr><th>Order Reason</th>\n\t\t\t\t\t\t<th>Description</th>\n\t\t\t\t\t\t<th class=\"d-none d-md-table-cell\">Start Date</th>\n\t\t\t\t\t\t<th class=\"d-none d-md-table-cell\">Expire Date</th>\n\t\t\t\t\t\t<th></th>\n\t\t\t\t\t\t<th></th></tr></thead>\n\t\t\t\t");
            builder.OpenElement(50, "tbody");
            // An empty OrderReasons shows only the loading row, whether it has not loaded yet or
            // loaded with no entries. A non-empty source with no matches shows an empty body
            // instead.
            if (OrderReasons.Count < 1) {
                builder.AddMarkupContent(51, "<tr class=\"spinner-border\" role=\"status\"><td><span class=\"visually-hidden\">Loading...</span></td></tr>");
            } else {
                foreach (var orderReason in FilteredOrderReasons) {
                    builder.OpenElement(52, "tr");
                    builder.OpenElement(53, "th");
                    builder.AddContent(54, orderReason.OrderReasonNumber);
                    builder.CloseElement();
                    builder.AddMarkupContent(55, "\n\t\t\t\t\t\t\t\t");
                    builder.OpenElement(56, "td");
                    builder.AddContent(57, orderReason.Description);
                    builder.CloseElement();
                    builder.AddMarkupContent(58, "\n\t\t\t\t\t\t\t\t");
                    builder.OpenElement(59, "td");
                    builder.AddAttribute(60, "class", "d-none d-md-table-cell");
                    // The d format is the current culture's short date pattern.
                    builder.AddContent(61, $"{orderReason.ValidOnDate:d}");
                    builder.CloseElement();
                    builder.AddMarkupContent(62, "\n\t\t\t\t\t\t\t\t");
                    builder.OpenElement(63, "td");
                    builder.AddAttribute(64, "class", "d-none d-md-table-cell");
                    // A null ExpiresOnDate prints as an empty cell.
                    builder.AddContent(65, $"{orderReason.ExpiresOnDate:d}");
                    builder.CloseElement();
                    builder.AddMarkupContent(66, "\n\t\t\t\t\t\t\t\t");
                    builder.OpenElement(67, "td");
                    builder.OpenElement(68, "button");
                    builder.AddAttribute(69, "class", "btn btn-sm btn-success");
                    // foreach gives each iteration its own orderReason, so every Edit and Delete
                    // button captures its own row's Id.
                    builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditOrderReason(orderReason.Id)));
                    builder.AddContent(71, "Edit");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(72, "\n\t\t\t\t\t\t\t\t");
                    builder.OpenElement(73, "td");
                    builder.OpenElement(74, "button");
                    builder.AddAttribute(75, "class", "btn btn-sm btn-danger");
                    builder.AddAttribute(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteOrderReason(orderReason.Id)));
                    builder.AddContent(77, "Delete");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(78, "\n\t<br>");
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync() {
            // The load is started without being awaited, so initialization finishes and renders
            // the loading row while the request runs. LoadOrderReasons calls StateHasChanged
            // itself once the data arrives.
            LoadOrderReasons();
        }
        private async Task LoadOrderReasons() {
            var response = await httpClient.GetFromJsonAsync<ApiResponseResult<List<OrderReason>>>("/api/OrderReasons");
            // On an unsuccessful result the previous list is kept, and Search still runs against
            // it.
            if (response.Success) {
                OrderReasons = response.Result;
            }
            await Search();
            // The load can finish outside the lifecycle's own render, so this re-render is what
            // puts the new rows on screen.
            StateHasChanged();
        }

        private async Task AddOrderReason() {
            OrderReason newOrderReason = new OrderReason();
            var option = new ModalOptions() {
                Size = ModalSize.Custom,
                SizeCustomClass = "modal-eighty-eight"
            };
            var formOptions = new ModalParameters() {
                { "orderReason", newOrderReason }
            };

            var formModal = Modal.Show<Shared.Tools.OrderReasonComponent>($"Add New Order Reason", formOptions, option);
            var result = await formModal.Result;

            if (!result.Cancelled) {
                // The object posted is newOrderReason itself, the same instance handed to the
                // modal as its orderReason parameter, rather than result.Data.
                await httpClient.PostAsJsonAsync<OrderReason>("/api/OrderReason", newOrderReason);
                // Reloading instead of adding locally keeps the table equal to what the server
                // returns.
                await LoadOrderReasons();
            }
        }
        private async Task EditOrderReason(int id) {
            // Looks the reason up by Id in the full list, not the filtered one. An Id that is
            // missing from the list ends the method without opening a modal.
            OrderReason selectedOrderReason = OrderReasons.FirstOrDefault(x => x.Id == id);

            if (selectedOrderReason == null) { return; }
  
            var option = new ModalOptions() {
                Size = ModalSize.Custom,
                SizeCustomClass = "modal-eighty-eight"
            };
            var formOptions = new ModalParameters() {
                { "orderReason", selectedOrderReason }
            };

            var formModal = Modal.Show<Shared.Tools.OrderReasonComponent>($"Edit Order Reason", formOptions, option);
            var result = await formModal.Result;

            if (!result.Cancelled) {
                // On confirm, the posted object is whatever the modal returned as result.Data. A
                // null result skips both the post and the reload.
                var orderReason = (OrderReason)result.Data;
                if (orderReason != null) {
                    await httpClient.PostAsJsonAsync<OrderReason>("/api/OrderReason", orderReason);
                    await LoadOrderReasons();
                }
            }
            else {
                // Cancelling still reloads. This replaces the list and its objects with fresh ones
                // from the server, so changes made to selectedOrderReason while the form was open
                // no longer show.
                await LoadOrderReasons();
            }
        }

        private async Task DeleteOrderReason(int id) {
            // Sends a DELETE for the id, then reloads so the table reflects the server's list
            // afterward.
            await httpClient.DeleteAsync($"/api/OrderReason/{id}");
            await LoadOrderReasons();
        }

        private async Task Search() {
            // A filter that is not a number leaves intFilter at 0. For example, filter "12" gives
            // intFilter 12 and also matches any reason number, description or sales org containing
            // "12".
            int.TryParse(filter, out var intFilter);            
            // An empty filter matches every row, because Contains with an empty string is true for
            // the string checks. Only the description check ignores case.
            FilteredOrderReasons = OrderReasons
                .Where(x => x.Description.Contains(filter, StringComparison.OrdinalIgnoreCase)
                            || x.OrderReasonNumber.Contains(filter)
                            || x.SalesOrgs.Contains(filter)
                            || x.CustomerGroups.Contains(intFilter)
                        )
                .ToList();
            // The date filter runs after the text filter and compares against DateTime.Now at the
            // moment Search runs. Rows do not move between groups until Search runs again.
            switch (sortBy) {
                case "Active":
                    // Active means the reason started before now and either has not expired yet or
                    // has no expiry date.
                    FilteredOrderReasons = FilteredOrderReasons.Where(x => x.ValidOnDate < DateTime.Now && (x.ExpiresOnDate > DateTime.Now || x.ExpiresOnDate == null)).ToList();
                    break;
                case "Expired":
                    // A null ExpiresOnDate compares false, so reasons without an expiry never
                    // count as expired.
                    FilteredOrderReasons = FilteredOrderReasons.Where(x => x.ExpiresOnDate < DateTime.Now).ToList();
                    break;
                case "Future":
                    // Future means the start date is after now, regardless of the expiry date.
                    FilteredOrderReasons = FilteredOrderReasons.Where(x => x.ValidOnDate > DateTime.Now).ToList();
                    break;
            }
        }
    }
}
