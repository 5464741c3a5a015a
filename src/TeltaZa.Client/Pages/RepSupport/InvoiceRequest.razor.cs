/*
 * Renders a form where a customer number and a comma-separated list of billing document numbers
 * are entered, and asks the server to email copies of those documents. Both inputs bind to public
 * string fields on change. The search button and Enter in either box both run Search, which puts
 * the two raw values into one GET path. It then turns the reply's status and body into toast
 * messages.
 */
using System.Net.Http.Json;
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazored.Toast.Services;

namespace TeltaZa.Client.Pages.RepSupport
{
    [Route("/Reptools/InvoiceRequest")]
    public class InvoiceRequest : ComponentBase
    {

        [Inject]
        private HttpClient httpClient { get; set; } = default!;
        [Inject]
        private IToastService toastService { get; set; } = null!;
        // apis/orderhistory/docs/{SAPAccount}/{BILLDOC}
        private readonly string _apiUri = "/apis/orderhistory/docs";
        /// <summary>
        /// Bound to the first input and inserted into the request path as typed, with no trimming
        /// or checks.
        /// </summary>
        public string _sapAccount = string.Empty;
        /// <summary>
        /// Sent as typed in one path segment, so a list such as "100,101" reaches the server whole,
        /// commas included.
        /// </summary>
        public string _documentNumberString = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            builder.AddMarkupContent(2,
                "<div class=\"card-header\"><h5 class=\"card-title\">Welcome to the Billing Document Request Tool!</h5>\n" +
                "<p class=\"card-subtitle mb-1\">To obtain a copy of a billing document, please enter your customer number and billing document number in the fields below.</p>\n" +
                "<p class=\"card-subtitle text-muted fst-italic\">(invoices, credit memos, return credits and debit memos are all available)</p></div>\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-body");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "input-group ms-auto me-2 d-none d-lg-inline-flex");

            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, InputKeyUp));
            builder.AddAttribute(9, "class", "form-control");
            builder.AddAttribute(10, "type", "text");
            builder.AddAttribute(11, "placeholder", "Customer Number");
            builder.AddAttribute(12, "aria-label", "Customer Number");
            builder.AddAttribute(13, "aria-describedby", "button-addon2");
            // BindConverter and CreateBinder give two-way binding: the field updates on the
            // browser change event, and SetUpdatesAttributeName tells the renderer that the user
            // changes the value attribute.
            builder.AddAttribute(14, "value", BindConverter.FormatValue(_sapAccount));
            builder.AddAttribute(15, "onchange", EventCallback.Factory.CreateBinder(this, value => _sapAccount = value, _sapAccount));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.AddMarkupContent(16, " <br>\n");

            builder.OpenElement(17, "input");
            builder.AddAttribute(18, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, InputKeyUp));
            builder.AddAttribute(19, "class", "form-control ms-2");
            builder.AddAttribute(20, "type", "text");
            builder.AddAttribute(21, "placeholder", "Document(s) comma separated max 25");
            builder.AddAttribute(22, "aria-label", "Document Number(s) comma seperated. Max 25");
            builder.AddAttribute(23, "aria-describedby", "button-addon2");
            builder.AddAttribute(24, "value", BindConverter.FormatValue(_documentNumberString));
            builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, value => _documentNumberString = value, _documentNumberString));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.AddMarkupContent(26, "\n");

            builder.OpenElement(27, "button");
            // The search button and the key handler reach the same Search, so both paths send
            // identical requests.
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create(this, Search));
            builder.AddAttribute(29, "class", "btn btn-outline-secondary");
            builder.AddAttribute(30, "type", "button");
            builder.AddAttribute(31, "id", "button-addon2");
            builder.AddMarkupContent(32, "<i class=\"bi bi-search\"></i>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(33, "\n");
            builder.AddMarkupContent(34,
                "<div class=\"card-footer\"><div>\n" +
                "The billing document copy will be emailed to the email address on file for this account.\n" +
                "</div></div>");
            builder.CloseElement();
        }

        public async Task InputKeyUp(KeyboardEventArgs e)
        {
            // KeyboardEventArgs.Code names the physical key, so the main and keypad Enter keys are
            // both listed; any other key does nothing.
            if (e.Code == "Enter" || e.Code == "NumpadEnter")
            {
                await Search();
            }
        }

        public async Task Search()
        {
            try
            {
                // With _sapAccount "12345" and documents "900,901" the request is GET
                // /apis/orderhistory/docs/12345/900,901; the body is read as text whatever the
                // status.
                var httpOrderLookupResponse = await httpClient.GetAsync($"{_apiUri}/{_sapAccount}/{_documentNumberString}");
                var result = await httpOrderLookupResponse.Content.ReadAsStringAsync();
                // On success the body is taken as the address the copy was sent to, and it is
                // shown inside the success message.
                if (httpOrderLookupResponse.IsSuccessStatusCode && result != "No email")
                {
                    toastService.ShowSuccess("Success! Your pdf billing document copy has been sent to " + result + " It could take up to 10 minutes to receive the email. If the email is not received, please check your junk or spam folders before contacting credit@company.example to troubleshoot with you.");
                }
                else if (!httpOrderLookupResponse.IsSuccessStatusCode)
                {
                    // Any non-success status is reported as a wrong number combination, whatever
                    // the body says.
                    toastService.ShowError("That is not a valid customer number and billing document number combination. Please check your entries and try again.");
                }
                // A "No email" reply sent nothing: with a success status it shows this error alone.
                if (result == "No email")
                {
                    // With a failure status and a "No email" body, both this toast and the
                    // combination error above appear.
                    toastService.ShowError("Could not locate an email address on file. For assistance please contact the Credit department at credit@company.example.");
                }
            }
            catch (Exception ex)
            {
                // Network failures and other exceptions from the request or the body read end
                // here, and the exception message is shown in the toast.
                toastService.ShowError("Unknown error attempting to fullfil request: " + ex.Message);
            }
        }
    }

}
