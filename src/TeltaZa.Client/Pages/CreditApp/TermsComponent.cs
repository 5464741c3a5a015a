/*
 * Shows an HTML terms document inside a Blazored modal and reports whether the user agreed. Each
 * time parameters are set, it fetches the text at File through the injected HttpClient and renders
 * it as raw markup. Agree closes the modal with ModalResult.Ok("Agree") and Cancel cancels it,
 * which CreditAppPage reads as result.Confirmed true or false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazored.Modal;
using Blazored.Modal.Services;

namespace TeltaZa.Client.Pages.CreditApp
{
    public class TermsComponent : ComponentBase
    {
        /// <summary>
        /// Added as an attribute on every element so that component-scoped styles match.
        /// </summary>
        private const string ScopeId = "b-dy0nsg01qn";

        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }

        /// <summary>
        /// Relative path of the document to fetch, such as "images/CBTC.htm". Null is passed as "".
        /// </summary>
        [Parameter]
        public string? File { get; set; }
        /// <summary>
        /// Empty until the fetch finishes, so the first render shows an empty terms area.
        /// </summary>
        private string termsText = string.Empty;

        [Inject] HttpClient _httpClient { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container termsBody");
            builder.AddAttribute(2, ScopeId);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "terms");
            builder.AddAttribute(5, ScopeId);
            // MarkupString inserts the fetched HTML as markup instead of encoding it as text.
            builder.AddContent(6, new MarkupString(termsText));
            builder.CloseElement();

            builder.AddMarkupContent(7, "\n");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            builder.AddAttribute(10, ScopeId);

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col-auto float-end");
            builder.AddAttribute(13, ScopeId);
            builder.OpenElement(14, "button");
            builder.AddAttribute(15, "class", "btn-cb-primary");
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AgreeToTerms));
            builder.AddAttribute(17, ScopeId);
            builder.AddContent(18, "Agree");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(19, "\n");

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "col-auto float-end");
            builder.AddAttribute(22, ScopeId);
            builder.OpenElement(23, "button");
            builder.AddAttribute(24, "class", "btn-cb-primary");
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(26, ScopeId);
            builder.AddContent(27, "Cancel");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs whenever parameters are set, so a new File value triggers a new fetch.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            termsText = await _httpClient.GetStringAsync(File ?? "");
        }

        async Task AgreeToTerms()
        {
            // An Ok result is what makes the caller's result.Confirmed true.
            await BlazoredModal.CloseAsync(ModalResult.Ok("Agree"));
        }

        async Task Cancel()
        {
            // Cancelling makes result.Confirmed false, and callers then store the agreement as
            // false.
            await BlazoredModal.CancelAsync();
        }
    }
}
