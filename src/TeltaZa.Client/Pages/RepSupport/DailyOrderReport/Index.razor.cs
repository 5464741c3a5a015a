/*
 * Blazor page at /Reptools/OrderReport where a user picks a date and a rep account, then sees the
 * orders received and the units shipped for that pair. On init it loads the rep accounts for the
 * current customer account, preselects the first one, and builds the column definitions for two
 * tables. Submitting the form fetches the daily report, and only a successful response replaces
 * the report, account and date snapshot fields. The heading therefore always describes the data on
 * screen, not the live form inputs. The markup is built by hand with RenderTreeBuilder, using
 * hardcoded sequence numbers.
 */
using TeltaZa.Shared.Models.Account;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using TeltaZa.Client.Code;
using System.Globalization;
using System.Net.Http.Json;
using TeltaZa.Client.Shared;
using TeltaZa.Client.Shared.Table;

namespace TeltaZa.Client.Pages.RepSupport.DailyOrderReport
{
    [Route("/Reptools/OrderReport")]
    public class Index : ComponentBase
    {
        [Inject]
        private NavigationManager nav { get; set; }
        [Inject]
        private IJSRuntime jsRuntime { get; set; }
        [Inject]
        private HttpClient httpClient { get; set; }
        [Inject]
        private AppState appState { get; set; }

        /// <summary>
        /// Live form input bound to the EditForm. Date starts as today, and Account is filled by
        /// GetRepAccountsAsync.
        /// </summary>
        private ReportForm Form { get; set; } = new();
        /// <summary>
        /// The snapshot of the request that produced Report. ReportDate, ReportAccount and Report
        /// are assigned together in OnSubmitAsync, after a successful response only, so editing the
        /// form without submitting leaves the heading unchanged.
        /// </summary>
        private DateTime? ReportDate { get; set; }
        private RepAccount ReportAccount { get; set; }
        private TeltaZa.Shared.Models.Account.DailyOrderReport Report { get; set; }
        /// <summary>
        /// While true, BuildRenderTree shows a spinner and returns early, which hides any
        /// previously loaded report until the request finishes.
        /// </summary>
        private bool ReportIsLoading = false;
        private bool RepAccountsAreLoading = false;
        /// <summary>
        /// Empty until OnInitializedAsync fills them after the accounts load. No table renders
        /// before then, because Report is still null.
        /// </summary>
        private List<Column<ReceivedOrder>> ReceivedOrderColumns = new List<Column<ReceivedOrder>>();
        private List<Column<ShippedOrder>> ShippedOrderColumns = new List<Column<ShippedOrder>>();
        /// <summary>
        /// Stays null until the account request succeeds, and RenderFormFields shows a spinner
        /// while it is null. A failed request or a null account ID therefore leaves the spinner in
        /// place.
        /// </summary>
        private List<RepAccount> RepAccounts;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenComponent<EditForm>(2);
            builder.AddAttribute(3, "Model", Form);
            // Submit runs EditForm validation, then OnSubmitAsync. The ChildContent lambda ignores
            // the EditContext and always renders the same fields.
            builder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnSubmitAsync));
            builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormFields));
            builder.CloseComponent();
            builder.CloseElement();

            if (ReportIsLoading)
            {
                builder.OpenComponent<LoadingSpinner>(32);
                builder.AddAttribute(33, "Text", "Loading report...");
                builder.CloseComponent();
                return;
            }

            // Nothing below the form is rendered until one report has loaded successfully.
            if (ReportAccount == null || !ReportDate.HasValue || Report == null)
            {
                return;
            }

            // Formatted with the current culture, so the order of day, month and year depends on
            // the browser locale.
            var reportDateText = ReportDate.Value.ToShortDateString();

            builder.AddMarkupContent(34, "<hr class=\"mt-5\">");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "row");

            builder.OpenElement(37, "h5");
            builder.AddAttribute(38, "class", "fw-bold text-center mb-5");
            builder.AddContent(39, "Daily Orders Report - ");
            builder.AddContent(40, ReportAccount.RepName);
            builder.AddContent(41, " (");
            // Leading zeros are dropped for display, so "0000123456" shows as "123456".
            builder.AddContent(42, ReportAccount.SAPAccountNumber.TrimStart('0'));
            builder.AddContent(43, ") - ");
            builder.AddContent(44, reportDateText);
            builder.CloseElement();

            RenderReceivedOrders(builder, reportDateText);
            RenderShippedOrders(builder, reportDateText);

            builder.CloseElement();
        }

        private void RenderFormFields(RenderTreeBuilder builder)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "row");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col-4 col-xs-12 mb-3");
            builder.AddMarkupContent(10, "<label for=\"report-date-input\" class=\"form-label fw-bold\"><small>Date of Report</small></label>");
            builder.OpenElement(11, "input");
            builder.AddAttribute(12, "class", "form-control form-control-sm");
            builder.AddAttribute(13, "id", "report-date-input");
            builder.AddAttribute(14, "type", "date");
            // Manual two-way binding for a date input. The browser expects and posts yyyy-MM-dd,
            // so the value is formatted and parsed with the invariant culture. CreateBinder writes
            // the parsed value back into Form.Date on change, and SetUpdatesAttributeName tells
            // the renderer that this handler keeps "value" current.
            builder.AddAttribute(15, "value", BindConverter.FormatValue(Form.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(16, "onchange", EventCallback.Factory.CreateBinder(this, value => Form.Date = value, Form.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col-4 col-xs-12 mb-3");
            if (RepAccounts == null)
            {
                builder.OpenComponent<LoadingSpinner>(20);
                builder.AddAttribute(21, "Text", "Accounts are loading...");
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(22, "<label for=\"account-select\" class=\"form-label fw-bold\"><small>Account for Report</small></label>");
                builder.OpenComponent<SelectSearch<RepAccount>>(23);
                builder.AddAttribute(24, "Title", "Account");
                builder.AddAttribute(25, "Options", RepAccounts);
                // The list shows the rep name and identifies options by SAP account number. The
                // null-conditionals let a null option yield null instead of throwing.
                builder.AddAttribute(26, "GetDisplayAttribute", (Func<RepAccount, string>)(account => account?.RepName));
                builder.AddAttribute(27, "GetIdAttribute", (Func<RepAccount, string>)(account => account?.SAPAccountNumber));
                builder.AddAttribute(28, "SelectedOption", Form.Account);
                // The selection only updates Form.Account. No report is fetched until the button
                // submits the form.
                builder.AddAttribute(29, "SelectedOptionChanged", EventCallback.Factory.Create<RepAccount>(this, value => Form.Account = value));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.AddMarkupContent(31, "<div class=\"col-1 col-xs-12 mb-3 d-flex align-items-end\"><button class=\"btn btn-sm btn-primary align-self-end\" type=\"submit\">Open Report</button></div>");
            builder.CloseElement();
        }

        private void RenderReceivedOrders(RenderTreeBuilder builder, string reportDateText)
        {
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "row mb-5");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "fw-bold col-12");
            builder.AddContent(50, "Orders Received ");
            builder.AddContent(51, reportDateText);
            builder.CloseElement();

            // A null or empty list falls through to the "No orders received" message.
            var orders = Report.ReceivedOrdersReport;
            if (orders != null && orders.Any())
            {
                builder.OpenComponent<Table<ReceivedOrder>>(52);
                builder.AddAttribute(53, "Columns", ReceivedOrderColumns);
                builder.AddAttribute(54, "Items", orders);
                builder.CloseComponent();

                builder.OpenElement(56, "div");
                builder.AddMarkupContent(57, "<b>Total:</b> ");
                // Enumerable.Sum over nullable values skips nulls. "0" prints a whole number, and
                // "0.##" prints at most two decimals, so amounts 10.5 and 2.25 total "12.75" and a
                // total of 20 prints "20".
                builder.AddContent(58, orders.Sum(x => x.Units)?.ToString("0"));
                builder.AddContent(59, " Units | $");
                builder.AddContent(60, orders.Sum(x => x.Amount)?.ToString("0.##"));
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(61, "<p class=\"col-12\">No orders received.</p>");
            }
            builder.CloseElement();
        }

        private void RenderShippedOrders(RenderTreeBuilder builder, string reportDateText)
        {
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "row mb-3");
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "fw-bold col-12");
            builder.AddContent(67, "Units Shipped ");
            builder.AddContent(68, reportDateText);
            builder.CloseElement();

            var orders = Report.ShippedOrdersReport;
            if (orders != null && orders.Any())
            {
                builder.OpenComponent<Table<ShippedOrder>>(69);
                builder.AddAttribute(70, "Columns", ShippedOrderColumns);
                builder.AddAttribute(71, "Items", orders);
                builder.CloseComponent();

                builder.OpenElement(73, "div");
                builder.AddMarkupContent(74, "<b>Total Shipped:</b> ");
                // UnitsShipped is summed directly, without the nullable handling used for received
                // orders.
                builder.AddContent(75, orders.Sum(x => x.UnitsShipped));
                builder.AddContent(76, " Units");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(77, "<p class=\"col-12\">No units shipped.</p>");
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Builds a new-tab link to /orderdetail/{orderNumber}. The href keeps the number exactly
        /// as passed, while the visible text has its leading zeros trimmed.
        /// </summary>
        private RenderFragment RenderOrderNumberLink(string orderNumber)
        {
            return builder =>
            {
                builder.OpenElement(78, "a");
                builder.AddAttribute(79, "target", "_blank");
                builder.AddAttribute(80, "class", "link-secondary");
                builder.AddAttribute(81, "href", "/orderdetail/" + orderNumber);
                builder.AddContent(82, orderNumber?.TrimStart('0'));
                builder.CloseElement();
            };
        }
        /// <summary>
        /// The href does nothing on its own. The click handler looks up the tracking page for this
        /// row's order and opens it.
        /// </summary>
        private RenderFragment RenderTrackingLink(ShippedOrder order)
        {
            return builder =>
            {
                builder.OpenElement(83, "a");
                builder.AddAttribute(84, "class", "link-secondary");
                builder.AddAttribute(85, "href", "javascript:void(0)");
                builder.AddAttribute(86, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GetAndOpenTrackingPageAsync(order.OrderNumber)));
                builder.AddContent(87, order.TrackNumber);
                builder.CloseElement();
            };
        }
        /// <summary>
        /// Requests tracking for the order and hands the response body, read as a raw string, to
        /// window.open with a new-tab target. A non-success status does nothing visible.
        /// </summary>
        private async Task GetAndOpenTrackingPageAsync(string OrderNumber)
        {
            var response = await httpClient.GetAsync($"/api/Orders/Tracking?OrderNumber={OrderNumber}");
            if (response.IsSuccessStatusCode)
            {
                var jsonString = await response.Content.ReadAsStringAsync();
                await jsRuntime.InvokeVoidAsync(
                    "open",
                    new object[] { jsonString, "_blank" });
            }
        }
        /// <summary>
        /// Loads the accounts the current user may report on. The early return still runs the
        /// finally block, so the flag is reset and a re-render happens.
        /// </summary>
        private async Task GetRepAccountsAsync(int? UserAccountID)
        {
            try
            {
                if (UserAccountID == null)
                {
                    return;
                }

                RepAccountsAreLoading = true;

                var response = await httpClient.GetAsync($"/apis/crm/RepAccount/{UserAccountID}");
                if (response.IsSuccessStatusCode)
                {
                    // Accounts are sorted by rep name, and a null body becomes an empty list. The
                    // first account becomes the default selection, or null when the list is empty.
                    RepAccounts = (await response.Content.ReadFromJsonAsync<List<RepAccount>>())?.OrderBy(x => x.RepName)?.ToList() ?? new();
                    Form.Account = RepAccounts.FirstOrDefault();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                RepAccountsAreLoading = false;
                // Needed because this runs across awaits, and the form must re-render to swap the
                // spinner for the account selector.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Fetches the daily report for the selected account and date, and shows it only if the
        /// request succeeds.
        /// </summary>
        private async Task OnSubmitAsync()
        {
            try
            {
                ReportIsLoading = true;
                // The account and date are captured before the await. The snapshot fields then
                // record what was requested, even if the user edits the form while the request is
                // in flight.
                var account = Form.Account;
                var date = Form.Date;
                // The date is sent as eight digits with no separators (yyyyMMdd). A null account
                // leaves the path segment empty.
                var response = await httpClient.GetAsync($"/account/{Form.Account?.SAPAccountNumber}/DailyReport?OrdersDate={Form.Date:yyyyMMdd}");
                if (response.IsSuccessStatusCode)
                {
                    // On failure these assignments are skipped, so any previously shown report
                    // stays on screen after the spinner clears.
                    var report = await response.Content.ReadFromJsonAsync<TeltaZa.Shared.Models.Account.DailyOrderReport>();
                    Report = report;
                    ReportAccount = account;
                    ReportDate = date;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Clears the spinner whether the request succeeded, failed or threw.
                ReportIsLoading = false;
                StateHasChanged();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // The accounts are awaited first, so the column lists are assigned only after that
            // request completes.
            await GetRepAccountsAsync(appState.CustomerAccountState.AccountID);

            ReceivedOrderColumns = new List<Column<ReceivedOrder>>
            {
                new Column<ReceivedOrder>
                {
                    // The order number column renders a fragment through DisplayOverride instead
                    // of a text Value. Here the raw number is passed, so the href keeps its
                    // leading zeros. The amount column below yields an empty string for null and
                    // otherwise a "$" prefix with at most two decimals.
                    Label = "Order #",
                    DisplayOverride = (order) => RenderOrderNumberLink(order.OrderNumber),
                },
                new Column<ReceivedOrder>
                {
                    Label = "PO #",
                    Value = (order) => order.PONumber,
                },
                new Column<ReceivedOrder>
                {
                    Label = "Sold-To",
                    Value = (order) => order.SoldTo?.TrimStart('0'),
                },
                new Column<ReceivedOrder>
                {
                    Label = "Customer",
                    Value = (order) => order.Customer,
                },
                new Column<ReceivedOrder>
                {
                    Label = "Reference #",
                    Value = (order) => order.VRLinkNumber,
                },
                new Column<ReceivedOrder>
                {
                    Label = "Rewards ID",
                    Value = (order) => order.PromoID,
                },
                new Column<ReceivedOrder>
                {
                    Label = "Units",
                    Value = (order) => order.Units?.ToString("0"),
                },
                new Column<ReceivedOrder>
                {
                    Label = "Amount",
                    Value = (order) => order.Amount == null ? string.Empty : $"${order.Amount:0.##}",
                },
            };

            ShippedOrderColumns = new List<Column<ShippedOrder>>
            {
                new Column<ShippedOrder>
                {
                    // Here the number is trimmed before being passed, so both the link text and
                    // the href lack leading zeros. The tracking column takes the row itself,
                    // because RenderTrackingLink needs both the order number and the tracking
                    // number.
                    Label = "Order #",
                    DisplayOverride = (order) => RenderOrderNumberLink(order.OrderNumber?.TrimStart('0')),
                },
                new Column<ShippedOrder>
                {
                    Label = "PO #",
                    Value = (order) => order.PONumber,
                },
                new Column<ShippedOrder>
                {
                    Label = "Sold-To",
                    Value = (order) => order.SoldTo?.TrimStart('0'),
                },
                new Column<ShippedOrder>
                {
                    Label = "Customer",
                    Value = (order) => order.Customer,
                },
                new Column<ShippedOrder>
                {
                    Label = "Units",
                    Value = (order) => order.UnitsShipped.ToString("0"),
                },
                new Column<ShippedOrder>
                {
                    Label = "Ship-Via",
                    Value = (order) => order.ShipVia,
                },
                new Column<ShippedOrder>
                {
                    Label = "Reference #",
                    Value = (order) => order.VRLinkNumber,
                },
                new Column<ShippedOrder>
                {
                    Label = "Track #",
                    DisplayOverride = RenderTrackingLink,
                },
            };
        }

        /// <summary>
        /// Model behind the EditForm. It holds the date and account the next submit will request,
        /// separate from the snapshot fields shown in the report.
        /// </summary>
        private class ReportForm
        {
            public RepAccount Account { get; set; }
            public DateTime Date { get; set; } = DateTime.Today;
        }
    }
}
