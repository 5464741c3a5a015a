/*
 * Renders the Account section of the account editor as a list-group item. When EditActive is set
 * it shows editable required name fields, and read-only rows otherwise. The type is always
 * read-only. The active state is a checkbox only for an administrator who is editing. Edits are
 * written straight onto the Account object passed in.
 */
using TeltaZa.Shared.Enums.Account;
using TeltaZa.Shared.Models.Account;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Pages.Manage.Accounts.Components
{
    /// <summary>
    /// The account editor's basics: account name, first and last name (required), type and the
    /// active flag, which only the administrator edits.
    /// </summary>
    public class AccountBasics : ComponentBase
    {
        [Parameter]
        public AccountDetail Account { get; set; } = null!;

        [Parameter]
        public bool EditActive { get; set; }

        [Parameter]
        public UserType EditingUserType { get; set; } = UserType.Customer;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Nothing renders until Account is set.
            if (Account == null)
            {
                return;
            }

            __builder.OpenElement(0, "li");
            __builder.AddAttribute(1, "class", "list-group-item");
            __builder.AddMarkupContent(2, "<div class=\"row mb-3\"><b class=\"fs-5\">Account</b></div>");
            // The ID row appears only for a positive ID.
            if (Account.ID > 0)
            {
                AccountFields.Display(__builder, 3, "Account ID", Account.ID.ToString());
            }
            // Each helper opens a region at its own sequence number, 3 to 20. The two branches
            // never reuse a number, so the diff can tell them apart.
            if (EditActive)
            {
                // The setter writes into Account, and the expression lets the form's validation
                // attach messages to that property.
                AccountFields.Required(__builder, 4, this, "account-name-input", "Name", Account.Name, value => Account.Name = value, () => Account.Name);
                AccountFields.Required(__builder, 5, this, "first-name-input", "First Name", Account.FirstName, value => Account.FirstName = value, () => Account.FirstName);
                AccountFields.Required(__builder, 6, this, "last-name-input", "Last Name", Account.LastName, value => Account.LastName = value, () => Account.LastName);
            }
            else
            {
                AccountFields.Display(__builder, 7, "Name", Account.Name);
                AccountFields.Display(__builder, 8, "First Name", Account.FirstName);
                AccountFields.Display(__builder, 9, "Last Name", Account.LastName);
            }
            AccountFields.Display(__builder, 10, "Type", Account.Type);
            // Non-administrators, and any view that is not editing, see the status as text
            // instead.
            if (EditActive && EditingUserType == UserType.Administrator)
            {
                __builder.OpenElement(11, "div");
                __builder.AddAttribute(12, "class", "form-check");
                __builder.OpenElement(13, "input");
                __builder.AddAttribute(14, "id", "account-active-input");
                __builder.AddAttribute(15, "class", "form-check-input");
                __builder.AddAttribute(16, "type", "checkbox");
                // Disabled is nullable: null counts as active, and only true counts as inactive.
                __builder.AddAttribute(17, "checked", Account.Disabled != true);
                // A checkbox change carries a bool: checked maps to Disabled false, and anything
                // else maps to Disabled true.
                __builder.AddAttribute(18, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => { Account.Disabled = !(e.Value is bool b && b); }));
                __builder.CloseElement();
                __builder.AddMarkupContent(19, "<label for=\"account-active-input\" class=\"form-check-label\"><small>Active</small></label>");
                __builder.CloseElement();
            }
            else
            {
                AccountFields.Display(__builder, 20, "Status", Account.Disabled == true ? "Inactive" : "Active");
            }
            __builder.CloseElement();
        }
    }
}
