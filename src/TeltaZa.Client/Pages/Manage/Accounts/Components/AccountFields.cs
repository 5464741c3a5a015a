/*
 * Writes one label-and-field row of the account editor into a caller's render tree. Each helper
 * wraps its frames in a region opened at the caller's sequence number. The inner numbers 0 to 12
 * can therefore repeat across rows, and callers need only one distinct number per row. Required
 * and Plain write changes back through the caller's setter, wrapped as an EventCallback on the
 * receiver so that component re-renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;

namespace TeltaZa.Client.Pages.Manage.Accounts.Components
{
    /// <summary>
    /// The label-and-field rows of the account editor's sections (AccountBasics, Address, Login):
    /// a required field bound through InputText with its ValueExpression, so the form's validation
    /// messages for it show; a plain field bound on change; and a read-only row.
    /// </summary>
    internal static class AccountFields
    {
        /// <summary>
        /// Uses InputText, which needs an EditForm's cascading EditContext and a ValueExpression.
        /// The same expression tells ValidationMessage which field's messages to show.
        /// </summary>
        public static void Required(RenderTreeBuilder builder, int sequence, object receiver, string id, string label, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-1");
            // The asterisk after the label marks the field as required.
            builder.AddMarkupContent(2, $"<label for=\"{id}\" class=\"col-3 col-form-label col-form-label-sm\"><b>{label} *</b></label>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-9");
            builder.OpenComponent<InputText>(5);
            builder.AddAttribute(6, "id", id);
            builder.AddAttribute(7, "class", "form-control form-control-sm");
            builder.AddAttribute(8, "Value", value);
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(receiver, setValue));
            builder.AddAttribute(10, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(11);
            builder.AddAttribute(12, "For", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// A raw text input with no validation message. The binder calls setValue on change, and
        /// SetUpdatesAttributeName tells the renderer the browser has already changed value.
        /// </summary>
        public static void Plain(RenderTreeBuilder builder, int sequence, object receiver, string id, string label, string value, Action<string> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-1");
            builder.AddMarkupContent(2, $"<label for=\"{id}\" class=\"col-3 col-form-label col-form-label-sm\"><b>{label}</b></label>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-9");
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "id", id);
            builder.AddAttribute(7, "class", "form-control form-control-sm");
            builder.AddAttribute(8, "type", "text");
            builder.AddAttribute(9, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder(receiver, setValue, value));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Read-only row; a null or empty value shows as "N/A".
        /// </summary>
        public static void Display(RenderTreeBuilder builder, int sequence, string label, string? value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            // The label is written as raw markup, while the value below is added as text content.
            builder.AddMarkupContent(2, $"<small class=\"col-3\"><b>{label}</b></small>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-9");
            builder.AddContent(5, string.IsNullOrEmpty(value) ? "N/A" : value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
