/*
 * Shows an account's contact name, phone, fax and cell inside a list-group item. Depending on
 * EditActive, the fields appear either as editable inputs or as read-only label/value rows. In
 * edit mode each input writes its value straight into the Account parameter's properties, and no
 * event is raised to the parent. The name field is an InputText paired with a ValidationMessage,
 * while phone, fax and cell are plain inputs with no validation hookup. Nothing renders while
 * Account is null.
 */
using TeltaZa.Shared.Enums.Account;
using TeltaZa.Shared.Models.Account;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;

namespace TeltaZa.Client.Pages.Manage.Accounts.Components
{
    public class Contact : ComponentBase
    {
        /// <summary>
        /// Supplied by the parent and may still be null before loading finishes; BuildRenderTree
        /// then renders nothing.
        /// </summary>
        [Parameter]
        public AccountDetail Account { get; set; } = null!;

        /// <summary>
        /// Chooses between the edit branch and the read-only branch on every render.
        /// </summary>
        [Parameter]
        public bool EditActive { get; set; }
        [Parameter]
        public UserType EditingUserType { get; set; } = UserType.Customer;

        /// <summary>
        /// The sequence numbers given to the builder identify each frame when the renderer diffs
        /// one render against the next. They must stay unique within this method and keep their
        /// order when elements are added or moved.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (Account == null)
            {
                return;
            }

            __builder.OpenElement(0, "li");
            __builder.AddAttribute(1, "class", "list-group-item");
            __builder.AddMarkupContent(2, "<div class=\"row mb-3\"><b class=\"fs-5\">Contact</b></div>");
            if (EditActive)
            {
                __builder.OpenElement(3, "div");
                __builder.AddAttribute(4, "class", "row mb-1");
                __builder.AddMarkupContent(5, "<label for=\"contact-name-input\" class=\"col-3 col-form-label col-form-label-sm\"><b>Name</b></label>\n                ");
                __builder.OpenElement(6, "div");
                __builder.AddAttribute(7, "class", "col-9");
                // InputText and ValidationMessage need an EditContext cascaded from an enclosing
                // EditForm. ValueExpression tells that context which field, Account.Contact, this
                // input edits, so validation messages for that field appear in the
                // ValidationMessage below it.
                __builder.OpenComponent<InputText>(8);
                __builder.AddAttribute(9, "id", "contact-name-input");
                __builder.AddAttribute(10, "class", "form-control form-control-sm");
                __builder.AddAttribute(11, "type", "text");
                __builder.AddAttribute(12, "Value", Account.Contact);
                // Writes into Account.Contact each time InputText reports a change, which happens
                // when the field's change event fires rather than on every keystroke.
                __builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { Account.Contact = value; }));
                __builder.AddAttribute(14, "ValueExpression", (Expression<Func<string>>)(() => Account.Contact));
                __builder.CloseComponent();
                __builder.AddMarkupContent(15, "\n                    ");
                __builder.OpenComponent<ValidationMessage<string>>(16);
                __builder.AddAttribute(17, "For", (Expression<Func<string>>)(() => Account.Contact));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(18, "div");
                __builder.AddAttribute(19, "class", "row mb-1");
                __builder.AddMarkupContent(20, "<label for=\"phone-input\" class=\"col-3 col-form-label col-form-label-sm\"><b>Phone</b></label>\n                ");
                __builder.OpenElement(21, "div");
                __builder.AddAttribute(22, "class", "col-9");
                // A plain input bound on change. Its value is formatted from Account.Phone, and
                // the binder writes the typed text back when the field is committed, e.g. on
                // losing focus. The EditContext does not track this field, so it raises no
                // validation and no field-changed notification.
                __builder.OpenElement(23, "input");
                __builder.AddAttribute(24, "id", "phone-input");
                __builder.AddAttribute(25, "class", "form-control  form-control-sm");
                __builder.AddAttribute(26, "type", "tel");
                __builder.AddAttribute(27, "value", BindConverter.FormatValue(Account.Phone));
                __builder.AddAttribute(28, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => { Account.Phone = value; }, Account.Phone));
                // Marks value as the attribute that onchange updates, so the renderer keeps it in
                // step with what the user typed instead of treating the DOM value as stale.
                __builder.SetUpdatesAttributeName("value");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();

                // Uses the same change-bound input as phone, writing back into Account.Fax.
                __builder.OpenElement(29, "div");
                __builder.AddAttribute(30, "class", "row mb-1");
                __builder.AddMarkupContent(31, "<label for=\"fax-input\" class=\"col-3 col-form-label col-form-label-sm\"><b>Fax</b></label>\n                ");
                __builder.OpenElement(32, "div");
                __builder.AddAttribute(33, "class", "col-9");
                __builder.OpenElement(34, "input");
                __builder.AddAttribute(35, "id", "fax-input");
                __builder.AddAttribute(36, "class", "form-control form-control-sm");
                __builder.AddAttribute(37, "type", "tel");
                __builder.AddAttribute(38, "value", BindConverter.FormatValue(Account.Fax));
                __builder.AddAttribute(39, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => { Account.Fax = value; }, Account.Fax));
                __builder.SetUpdatesAttributeName("value");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();

                // Uses the same change-bound input as phone, writing back into Account.Cell.
                __builder.OpenElement(40, "div");
                __builder.AddAttribute(41, "class", "row mb-1");
                __builder.AddMarkupContent(42, "<label for=\"cell-input\" class=\"col-3 col-form-label col-form-label-sm\"><b>Cell</b></label>\n                ");
                __builder.OpenElement(43, "div");
                __builder.AddAttribute(44, "class", "col-9");
                __builder.OpenElement(45, "input");
                __builder.AddAttribute(46, "id", "cell-input");
                __builder.AddAttribute(47, "class", "form-control form-control-sm");
                __builder.AddAttribute(48, "type", "tel");
                __builder.AddAttribute(49, "value", BindConverter.FormatValue(Account.Cell));
                __builder.AddAttribute(50, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => { Account.Cell = value; }, Account.Cell));
                __builder.SetUpdatesAttributeName("value");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                // In read-only mode, Name is shown exactly as stored, even when empty, while
                // phone, fax and cell fall back to N/A.
                __builder.OpenElement(51, "div");
                __builder.AddAttribute(52, "class", "row");
                __builder.AddMarkupContent(53, "<small class=\"col-3\"><b>Name</b></small>\n                ");
                __builder.OpenElement(54, "div");
                __builder.AddAttribute(55, "class", "col-9");
                __builder.AddContent(56, Account.Contact);
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(57, "div");
                __builder.AddAttribute(58, "class", "row");
                __builder.AddMarkupContent(59, "<small class=\"col-3\"><b>Phone</b></small>\n                ");
                __builder.OpenElement(60, "div");
                __builder.AddAttribute(61, "class", "col-9");
                // IsNullOrEmpty treats both null and "" as missing, so either shows N/A. A value
                // made only of spaces is still shown as-is, which appears blank.
                __builder.AddContent(62, string.IsNullOrEmpty(Account.Phone) ? "N/A" : Account.Phone);
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(63, "div");
                __builder.AddAttribute(64, "class", "row");
                __builder.AddMarkupContent(65, "<small class=\"col-3\"><b>Fax</b></small>\n                ");
                __builder.OpenElement(66, "div");
                __builder.AddAttribute(67, "class", "col-9");
                __builder.AddContent(68, string.IsNullOrEmpty(Account.Fax) ? "N/A" : Account.Fax);
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(69, "div");
                __builder.AddAttribute(70, "class", "row");
                __builder.AddMarkupContent(71, "<small class=\"col-3\"><b>Cell</b></small>\n                ");
                __builder.OpenElement(72, "div");
                __builder.AddAttribute(73, "class", "col-9");
                __builder.AddContent(74, string.IsNullOrEmpty(Account.Cell) ? "N/A" : Account.Cell);
                __builder.CloseElement();
                __builder.CloseElement();
            }
            // Closes the li opened before the branch, so both modes share the same outer item and
            // Contact header.
            __builder.CloseElement();
        }
    }
}
