/*
 * Lets a user type a web order reference number, keeps only its digits, and asks the server for
 * the matching cart id. On success it navigates to that cart's order summary page. The input binds
 * to LookupForm.ReferenceNumber inside an EditForm, and the Search button runs SearchForCartID.
 * That method sets ErrorMessage when no digits remain or the lookup fails, and the form shows a
 * red row while ErrorMessage is not empty.
 */
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Pages.RepSupport
{
    [Route("/Reptools/OrderEntry/Lookup")]
    public class OrderEntryLookup : ComponentBase
    {
        [Inject]
        NavigationManager navManager { get; set; } = null!;
        [Inject]
        HttpClient httpClient { get; set; } = null!;
        /// <summary>
        /// Model for the EditForm; the same instance lives as long as the component, and the binder
        /// writes straight into it.
        /// </summary>
        private LookupForm Form { get; set; } = new LookupForm();
        private string ErrorMessage = string.Empty;

        class LookupForm
        {
            public string ReferenceNumber { get; set; } = string.Empty;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", Form);
            builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenElement(3, "div");
                formBuilder.AddAttribute(4, "class", "row");

                formBuilder.OpenElement(5, "div");
                formBuilder.AddAttribute(6, "class", "col-5");
                formBuilder.AddMarkupContent(7, "<label for=\"order-entry-lookup-input\" class=\"form-label\"><small><b>Web Order Reference Number</b></small></label>\n");
                formBuilder.OpenElement(8, "input");
                formBuilder.AddAttribute(9, "class", "form-control form-control-sm");
                formBuilder.AddAttribute(10, "id", "order-entry-lookup-input");
                formBuilder.AddAttribute(11, "type", "text");
                formBuilder.AddAttribute(12, "inputmode", "numeric");
                formBuilder.AddAttribute(13, "value", BindConverter.FormatValue(Form.ReferenceNumber));
                formBuilder.AddAttribute(14, "onchange", EventCallback.Factory.CreateBinder(this, value => Form.ReferenceNumber = value, Form.ReferenceNumber));
                formBuilder.SetUpdatesAttributeName("value");
                formBuilder.CloseElement();
                formBuilder.CloseElement();

                formBuilder.AddMarkupContent(15, "\n\n");

                formBuilder.OpenElement(16, "div");
                formBuilder.AddAttribute(17, "class", "col-4 col-lg-2 d-flex align-items-end");
                formBuilder.OpenElement(18, "button");
                formBuilder.AddAttribute(19, "class", "btn btn-sm btn-primary w-50");
                // Type "button" keeps the click from submitting the EditForm, so no form
                // validation runs; the click goes straight to SearchForCartID.
                formBuilder.AddAttribute(20, "type", "button");
                formBuilder.AddAttribute(21, "onclick", EventCallback.Factory.Create(this, SearchForCartID));
                formBuilder.AddContent(22, "Search");
                formBuilder.CloseElement();
                formBuilder.CloseElement();

                formBuilder.CloseElement();

                // The error row is rendered only while ErrorMessage holds text.
                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    formBuilder.OpenElement(23, "div");
                    formBuilder.AddAttribute(24, "class", "row text-danger");
                    formBuilder.OpenElement(25, "small");
                    formBuilder.AddContent(26, ErrorMessage);
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        private async Task SearchForCartID()
        {
            // Any exception is swallowed, leaving ErrorMessage empty, so nothing is shown for it.
            try
            {
                // Clearing first means an earlier message disappears on the next render, even if
                // the request then throws.
                ErrorMessage = string.Empty;

                // Every non-digit is dropped: "WX-00123" becomes "00123" with its leading zeros
                // kept, and "WX" alone becomes empty.
                string recognisedNumbers = new string(Form.ReferenceNumber.Where(x => char.IsDigit(x)).ToArray());

                // Nothing is requested when no digit remains.
                if (recognisedNumbers.Length == 0)
                {
                    ErrorMessage = "Invalid Order Reference Number";
                    return;
                }

                var id = await httpClient.GetAsync($"/api/orders/cartid/" + recognisedNumbers);

                if (id.IsSuccessStatusCode)
                {
                    // A success body is used as the cart id exactly as read, with no trimming or
                    // parsing.
                    var cartId = await id.Content.ReadAsStringAsync();
                    // The two false arguments keep client-side navigation without a full reload,
                    // and add a new history entry instead of replacing the current one.
                    navManager.NavigateTo($"/OrderSummary/{cartId}", false, false);
                }
                else if (id.StatusCode == HttpStatusCode.NotFound)
                {
                    // A 404 is the only status given the format hint; every other failure status
                    // gets the generic message below.
                    ErrorMessage = "Could not find an order matching the reference number. Order reference numbers begin with 'WX' followed by a number. It is stored on the SAP order header in the InternalReference field.";
                }
                else
                {
                    ErrorMessage = "An error occured in looking up the order";
                }
            }
            catch (Exception) { }

        }


    }
}
