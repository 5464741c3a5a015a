/*
 * Renders the Login section of an account card. In edit mode, login and email go through
 * AccountFields.Required, which gets both a setter and a getter for each property. The domain
 * login input appears only for an administrator. In view mode the two values are shown read-only,
 * followed by a ResetPasswordButton for the account. A null Account renders nothing.
 */
using TeltaZa.Shared.Enums.Account;
using TeltaZa.Shared.Models.Account;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Pages.Manage.Accounts.Components
{
    /// <summary>
    /// The account's sign-in: login and email (required), the administrator's domain login, and a
    /// password reset for a saved account. PageErrors is the editor's list of page errors, shown
    /// above the form.
    /// </summary>
    public class Login : ComponentBase
    {
        [Parameter]
        public AccountDetail Account { get; set; } = null!;

        [Parameter]
        public bool EditActive { get; set; }

        [Parameter]
        public UserType EditingUserType { get; set; } = UserType.Customer;

        [Parameter]
        public List<string> PageErrors { get; set; } = new();

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (Account == null)
            {
                return;
            }

            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "list-group-item");
            __builder.AddMarkupContent(2, "<div class=\"row mb-3\"><b class=\"fs-5\">Login</b></div>");
            if (EditActive)
            {
                AccountFields.Required(__builder, 3, this, "login-input", "Login", Account.Login, value => Account.Login = value, () => Account.Login);
                AccountFields.Required(__builder, 4, this, "email-input", "Email", Account.Email, value => Account.Email = value, () => Account.Email);
                // The test is on EditingUserType, the type of the user doing the editing, not on
                // the account being edited, so only an administrator editor sees and changes
                // NTLogin.
                if (EditingUserType == UserType.Administrator)
                {
                    AccountFields.Plain(__builder, 5, this, "ntlogin-input", "Domain Login", Account.NTLogin, value => Account.NTLogin = value);
                }
            }
            else
            {
                AccountFields.Display(__builder, 6, "Login", Account.Login);
                AccountFields.Display(__builder, 7, "Email", Account.Email);
                // The button posts to a URL built from the account ID, so it is left out for an ID
                // of zero or below.
                if (Account.ID > 0)
                {
                    __builder.OpenComponent<ResetPasswordButton>(8);
                    __builder.AddAttribute(9, "AccountID", Account.ID);
                    __builder.CloseComponent();
                }
            }
            __builder.CloseElement();
        }
    }
}
