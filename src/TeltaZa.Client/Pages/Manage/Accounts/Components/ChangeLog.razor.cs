/*
 * Shows the change history of one account as a read-only table. Logs are fetched from
 * account/{AccountID}/logs when the component initializes and whenever its parameters are set. The
 * resulting list is handed to Table<AccountChangeLog> with three fixed columns. Every cell in a
 * row gets the same background colour, picked from the log's Action by GetColorClass, so each row
 * reads as one coloured band.
 */
using TeltaZa.Client.Shared.Table;
using TeltaZa.Shared.Models.Account;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net.Http.Json;

namespace TeltaZa.Client.Pages.Manage.Accounts.Components
{
    public class ChangeLog : ComponentBase
    {
        [Parameter]
        [EditorRequired]
        public string AccountID { get; set; } = null!;

        [Parameter]
        [EditorRequired]
        public bool EditActive { get; set; }

        [Inject]
        private HttpClient httpClient { get; set; } = null!;

        /// <summary>
        /// Replaced wholesale by GetChangesAsync on a successful response. A failed request leaves
        /// the previous list in place, so the table keeps showing the last logs it loaded.
        /// </summary>
        private List<AccountChangeLog> Logs = new();

        /// <summary>
        /// Each DisplayOverride maps one log to a render fragment for its cell. Class p-0 removes
        /// the cell's own padding, so the inner div's 8px 16px padding and its background fill the
        /// whole cell.
        /// </summary>
        private readonly List<Column<AccountChangeLog>> Columns = new()
        {
            new Column<AccountChangeLog>()
            {
                // Shows the actor's name followed by the ID in brackets, e.g. an actor with ID 42
                // appears as "<name> (42)".
                Label = "Actor (Account ID)",
                Class = "p-0",
                DisplayOverride = (Log) => (RenderTreeBuilder __builder2) => {
                    __builder2.OpenElement(7, "div");
                    __builder2.AddAttribute(8, "style", $"padding:8px 16px;background-color:{GetColorClass(Log)};");
                    __builder2.AddContent(9, Log.ActorName);
                    __builder2.AddContent(10, " (");
                    __builder2.AddContent(11, Log.ActorAccountID);
                    __builder2.AddContent(12, ")");
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(13, "\n");
                }
            },
            new Column<AccountChangeLog>()
            {
                Label="Action",
                Class="p-0",
                DisplayOverride = (Log) => (RenderTreeBuilder __builder2) => {
                    __builder2.OpenElement(14, "div");
                    __builder2.AddAttribute(15, "style", $"padding:8px 16px;background-color:{GetColorClass(Log)};");
                    __builder2.AddContent(16, Log.Action);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(17, "\n");
                }
            },
            new Column<AccountChangeLog>()
            {
                Label="Date",
                Class="p-0",
                DisplayOverride = (Log) => (RenderTreeBuilder __builder2) => {
                    __builder2.OpenElement(18, "div");
                    __builder2.AddAttribute(19, "style", $"padding:8px 16px;background-color:{GetColorClass(Log)};");
                    // A null date renders as an empty cell. Otherwise the format gives the full
                    // weekday, a two-digit day, the full month name, a four-digit year and 12-hour
                    // time with an AM/PM designator.
                    __builder2.AddContent(20, Log.ActionDate?.ToString("dddd, dd MMMM yyyy hh:mm tt") ?? string.Empty);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(21, "\n");
                }
            }
        };

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Renders nothing for a null ID or for "0", so an account without a real ID gets no
            // change log section.
            if (AccountID != null && AccountID != "0")
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "mt-5");
                __builder.AddMarkupContent(2, "<div class=\"fs-5 ps-3 mb-1\"><b>Change Log</b></div>\n        ");
                __builder.OpenComponent<Table<AccountChangeLog>>(3);
                __builder.AddAttribute(4, "Columns", Columns);
                __builder.AddAttribute(5, "Items", Logs);
                __builder.AddAttribute(6, "Selectable", false);
                __builder.CloseComponent();
                __builder.CloseElement();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await GetChangesAsync();
        }

        /// <summary>
        /// Runs after OnInitializedAsync on first render and again each time the parent passes
        /// parameters, so a changed AccountID reloads the logs.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await GetChangesAsync();
        }

        /// <summary>
        /// Returns a colour value used directly as background-color, not a class name. For example,
        /// Deactivate gives #f2dede. An unknown action gives an empty string, which leaves
        /// background-color blank, so the cell has no colour of its own.
        /// </summary>
        private static string GetColorClass(AccountChangeLog Log)
        {
            return Log.Action switch
            {
                "Create" => "#dff0d8",
                "Activate" => "#fcf8e3",
                "Edited" => "#d9edf7",
                "Deactivate" => "#f2dede",
                _ => string.Empty,
            };
        }

        private async Task GetChangesAsync()
        {
            // The ID is inserted into the relative path as-is and resolved against the
            // HttpClient's base address.
            var response = await httpClient.GetAsync($"account/{AccountID}/logs");
            if (response.IsSuccessStatusCode)
            {
                var data = await response.Content.ReadFromJsonAsync<List<AccountChangeLog>>();
                Logs = data!;
            }
        }
    }
}
