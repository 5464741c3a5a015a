/*
 * Renders the address block of an account card as a list item. With EditActive it emits six inputs
 * through AccountFields.Plain, and each setter lambda writes straight back into the Account object
 * the parent passed in. Otherwise it shows two read-only rows built by joining the non-empty
 * parts. Nothing renders while Account is null.
 */
using TeltaZa.Shared.Enums.Account;
using TeltaZa.Shared.Models.Account;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Pages.Manage.Accounts.Components
{
    /// <summary>
    /// The account holder's address: three lines, city, state and zip.
    /// </summary>
    public class Address : ComponentBase
    {
        [Parameter]
        public AccountDetail Account { get; set; } = null!;

        [Parameter]
        public bool EditActive { get; set; }

        [Parameter]
        public UserType EditingUserType { get; set; } = UserType.Customer;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Account starts as null! and is set only by the parent, so a render before the parent
            // supplies it produces no markup instead of dereferencing null.
            if (Account == null)
            {
                return;
            }

            __builder.OpenElement(0, "li");
            __builder.AddAttribute(1, "class", "list-group-item");
            __builder.AddMarkupContent(2, "<div class=\"row mb-3\"><b class=\"fs-5\">Address</b></div>");
            if (EditActive)
            {
                // The setters change the same AccountDetail object the parent holds, so edits are
                // visible there without any change callback.
                AccountFields.Plain(__builder, 3, this, "address1-input", "Address 1", Account.Address1, value => Account.Address1 = value);
                AccountFields.Plain(__builder, 4, this, "address2-input", "Address 2", Account.Address2, value => Account.Address2 = value);
                AccountFields.Plain(__builder, 5, this, "address3-input", "Address 3", Account.Address3, value => Account.Address3 = value);
                AccountFields.Plain(__builder, 6, this, "city-input", "City", Account.City, value => Account.City = value);
                AccountFields.Plain(__builder, 7, this, "state-input", "State", Account.State, value => Account.State = value);
                AccountFields.Plain(__builder, 8, this, "zip-input", "Zip", Account.Zip, value => Account.Zip = value);
            }
            else
            {
                // Null or empty lines are dropped before joining, so "12 Main St", "", "Unit 4"
                // reads "12 Main St, Unit 4" with no doubled comma.
                AccountFields.Display(__builder, 9, "Street", string.Join(", ", new[] { Account.Address1, Account.Address2, Account.Address3 }.Where(x => !string.IsNullOrEmpty(x))));
                // City, state and zip are joined by single spaces with blanks skipped, so
                // "Springfield", null, "62701" gives "Springfield 62701".
                AccountFields.Display(__builder, 10, "City", string.Join(" ", new[] { Account.City, Account.State, Account.Zip }.Where(x => !string.IsNullOrEmpty(x))));
            }
            __builder.CloseElement();
        }
    }
}
