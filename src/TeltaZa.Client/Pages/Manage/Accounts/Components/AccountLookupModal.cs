/*
 * A Blazored Modal body for picking SAP accounts. It searches once on open and again on the Search
 * button, listing up to 100 matches with a checkbox each. Ticks are kept in Chosen, keyed by
 * account number, so they survive later searches and show again when a chosen account reappears.
 * Use Selected closes the modal with a copy of Chosen; Cancel closes it cancelled.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;
using TeltaZa.Shared.Models.Account;

namespace TeltaZa.Client.Pages.Manage.Accounts.Components
{
    /// <summary>
    /// Looks up the SAP accounts the user may manage by name or number; the ticked accounts close
    /// the modal as a List&lt;OrderAccount&gt;, Cancel closes it with nothing.
    /// </summary>
    public class AccountLookupModal : ComponentBase
    {
        /// <summary>
        /// Cascaded by the modal host; Cancel and Use Selected close the modal through it.
        /// </summary>
        [CascadingParameter] public BlazoredModalInstance ModalInstance { get; set; } = null!;

        [Inject] private HttpClient httpClient { get; set; } = null!;

        /// <summary>
        /// Bound on change, so the text is committed when the input loses focus or Enter is
        /// pressed, not on each key.
        /// </summary>
        private string SearchText = string.Empty;
        private List<SAPAccountSearchResult> Accounts = new();
        /// <summary>
        /// A new search replaces Accounts but never resets Chosen.
        /// </summary>
        private readonly List<OrderAccount> Chosen = new();

        /// <summary>
        /// The first search runs with empty text: "".All(char.IsDigit) is true, so it asks for
        /// SAPAccountNumber with an empty value.
        /// </summary>
        protected override async Task OnInitializedAsync() => await SearchAsync();

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "p-3");
            __builder.AddMarkupContent(2, "<b class=\"fs-5\">Search Accounts</b>");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "d-flex my-2");
            __builder.OpenElement(5, "input");
            __builder.AddAttribute(6, "id", "account-lookup-input");
            __builder.AddAttribute(7, "class", "form-control form-control-sm me-2");
            __builder.AddAttribute(8, "placeholder", "Account name or number");
            __builder.AddAttribute(9, "value", SearchText);
            __builder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => SearchText = value, SearchText));
            __builder.CloseElement();
            __builder.OpenElement(11, "button");
            __builder.AddAttribute(12, "type", "button");
            __builder.AddAttribute(13, "class", "btn btn-sm btn-primary");
            __builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchAsync));
            __builder.AddContent(15, "Search");
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(16, "div");
            __builder.AddAttribute(17, "style", "max-height:400px;overflow-y:auto;");
            foreach (var account in Accounts)
            {
                __builder.OpenElement(18, "div");
                __builder.AddAttribute(19, "class", "form-check");
                __builder.OpenElement(20, "input");
                __builder.AddAttribute(21, "id", "lookup-" + account.SAPNumber);
                __builder.AddAttribute(22, "class", "form-check-input");
                __builder.AddAttribute(23, "type", "checkbox");
                // The tick is derived from Chosen on every render, not from the input's own state.
                __builder.AddAttribute(24, "checked", Chosen.Any(x => x.Number == account.SAPNumber));
                // The event's value is ignored; Toggle flips the account's membership in Chosen.
                __builder.AddAttribute(25, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => Toggle(account)));
                __builder.CloseElement();
                __builder.OpenElement(26, "label");
                __builder.AddAttribute(27, "class", "form-check-label");
                __builder.AddAttribute(28, "for", "lookup-" + account.SAPNumber);
                // Leading zeros are dropped for display only: "0000123456" shows as "123456",
                // while ids and Chosen keep the full number.
                __builder.AddContent(29, $"{account.SAPNumber.TrimStart('0')} - {account.Name}");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();

            __builder.OpenElement(30, "div");
            __builder.AddAttribute(31, "class", "d-flex justify-content-end mt-3");
            __builder.OpenElement(32, "button");
            __builder.AddAttribute(33, "type", "button");
            __builder.AddAttribute(34, "class", "btn btn-sm btn-secondary me-2");
            __builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ModalInstance.CancelAsync()));
            __builder.AddContent(36, "Cancel");
            __builder.CloseElement();
            __builder.OpenElement(37, "button");
            __builder.AddAttribute(38, "type", "button");
            __builder.AddAttribute(39, "class", "btn btn-sm btn-primary");
            // ToList hands the caller a separate list rather than Chosen itself.
            __builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ModalInstance.CloseAsync(ModalResult.Ok(Chosen.ToList()))));
            __builder.AddContent(41, "Use Selected");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }

        private void Toggle(SAPAccountSearchResult account)
        {
            // RemoveAll returns how many entries it removed. Zero means the account was not
            // chosen, so it is added; otherwise the tick has just been cleared.
            if (Chosen.RemoveAll(x => x.Number == account.SAPNumber) == 0)
            {
                Chosen.Add(new OrderAccount { Number = account.SAPNumber, Name = account.Name });
            }
        }

        /// <summary>Digits search the account numbers, anything else the names.</summary>
        private async Task SearchAsync()
        {
            // Example: " 00123 " trims to "00123" and searches numbers, while "North 1" searches
            // names. Only the first page of 100 rows is requested.
            var text = SearchText.Trim();
            var key = text.All(char.IsDigit) ? "SAPAccountNumber" : "SAPAccountName";
            var result = await httpClient.GetFromJsonAsync<SAPAccountSearchResultsPaginated>($"account/search/sap?{key}={Uri.EscapeDataString(text)}&RowsPerPage=100&PageNumber=1");
            // A null response leaves an empty list; the button's event handler then re-renders the
            // modal.
            Accounts = result?.Data ?? new();
        }
    }
}
