/*
 * Handles account URLs under /Manage/Account with the admin layout, rendering the shared Account
 * component for the routed ID with an administrator as the editing user type.
 */
using TeltaZa.Client.Pages.Manage.Shared;
using TeltaZa.Shared.Enums.Account;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Pages.Manage.Accounts
{
      [Layout(typeof(AdminLayout))]
    [Route("/Manage/Account/{AccountID}")]
    public class AdminAccountManagement : ComponentBase
    {
        /// <summary>
        /// Passed on as routed text; "0" from the search page's Create New link arrives here
        /// unparsed.
        /// </summary>
        [Parameter]
        public string AccountID { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Account>(0);
            builder.AddAttribute(1, "AccountID", AccountID);
            builder.AddAttribute(2, "EditingUserType", UserType.Administrator);
            builder.CloseComponent();
        }
        }
}
