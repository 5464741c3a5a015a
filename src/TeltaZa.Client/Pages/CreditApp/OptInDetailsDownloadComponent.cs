/*
 * Renders a modal body for downloading promo opt-in data: two date inputs, a Close button and a
 * "Get File" link. Both dates start at today and are bound two-way. BindConverter writes each
 * value in yyyy-MM-dd invariant form, and binder callbacks parse it back on change. Every change
 * re-renders, so the link is rebuilt from the current dates. Close and the link both cancel the
 * modal.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Globalization;
using System.Net.Http;

namespace TeltaZa.Client.Pages.CreditApp
{
    public class OptInDetailsDownloadComponent : ComponentBase
    {
        /// <summary>
        /// Added as an attribute on every element so that component-scoped styles match. The value
        /// is used as it stands.
        /// </summary>
        private const string ScopeId = "b-w43l47os4k";

        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }

        /// <summary>
        /// Both dates default to today, so an unchanged form asks for a single day.
        /// </summary>
        DateTime startDate = DateTime.Today;
        DateTime endDate = DateTime.Today;

        /// <summary>
        /// Dates are written with ToShortDateString, which follows the current culture rather than
        /// the inputs' yyyy-MM-dd form; in en-US a date is month/day/year.
        /// </summary>
        string link => $"api/CreditApp/PromoOptInData?startDate={startDate.ToShortDateString()}&endDate={endDate.ToShortDateString()}";

        /// <summary>
        /// Sequence numbers are fixed and rise through the tree, which Blazor's diffing relies on.
        /// Adding or moving elements means renumbering the following entries.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.AddAttribute(2, ScopeId);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-6 form-group");
            builder.AddAttribute(5, ScopeId);
            builder.AddMarkupContent(6, $"<label for=\"startDate\" {ScopeId}>Start Date</label>\n");
            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "class", "form-control");
            builder.AddAttribute(9, "id", "startDate");
            builder.AddAttribute(10, "type", "date");
            builder.AddAttribute(11, "value", BindConverter.FormatValue(startDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // The binder parses the input's string back into startDate with the same format.
            // SetUpdatesAttributeName marks "value" as the attribute this handler updates.
            builder.AddAttribute(12, "onchange", EventCallback.Factory.CreateBinder(this, value => startDate = value, startDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(13, ScopeId);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(14, "\n");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "col-6 form-group");
            builder.AddAttribute(17, ScopeId);
            builder.AddMarkupContent(18, $"<label for=\"endDate\" {ScopeId}>End Date</label>\n");
            builder.OpenElement(19, "input");
            builder.AddAttribute(20, "class", "form-control");
            builder.AddAttribute(21, "id", "endDate");
            builder.AddAttribute(22, "type", "date");
            builder.AddAttribute(23, "value", BindConverter.FormatValue(endDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(24, "onchange", EventCallback.Factory.CreateBinder(this, value => endDate = value, endDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(25, ScopeId);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(26, "\n");

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "row py-3 justify-content-end");
            builder.AddAttribute(29, ScopeId);

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "col-auto");
            builder.AddAttribute(32, ScopeId);
            builder.OpenElement(33, "button");
            builder.AddAttribute(34, "class", "btn-cb-primary");
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(36, ScopeId);
            builder.AddContent(37, "Close");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(38, "\n");

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "col-auto");
            builder.AddAttribute(41, ScopeId);
            builder.OpenElement(42, "a");
            builder.AddAttribute(43, "class", "btn-cb-primary");
            // href is read at render time. Because each date change re-renders, the link always
            // carries the dates currently shown.
            builder.AddAttribute(44, "href", link);
            // Clicking the link starts the download through the download attribute and also
            // cancels the modal, just like Close.
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(46, "download");
            builder.AddAttribute(47, ScopeId);
            builder.AddContent(48, "Get File");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Cancelling gives the caller a cancelled modal result; nothing is passed back.
        /// </summary>
        async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }
    }
}
