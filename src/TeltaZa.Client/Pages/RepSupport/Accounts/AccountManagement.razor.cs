/*
 * Shows a rep-facing page that edits one account, picked by the route's AccountID or by an SAP
 * number given in the query string. On initialisation, the SAPNumber and SAPName query values
 * become a one-entry SAP account list with order entry turned on, plus a display name. When
 * neither an SAP number nor a non-"0" AccountID is given, the user is sent to the account search.
 * Only users who meet the policy see the shared Account editor; all others get HomeRedirect.
 */
using TeltaZa.Client.Shared;
using TeltaZa.Shared.Enums.Account;
using TeltaZa.Shared.Models.Account;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;

namespace TeltaZa.Client.Pages.RepSupport.Accounts
{
    [Route("/Reptools/Account/{AccountID}")]
    public class AccountManagement : ComponentBase
    {
        /// <summary>
        /// The sequence numbers given to the builder calls are fixed literals, so the renderer can
        /// match the output between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Policy", "AtLeastSalesRepresentative");
            builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
            {
                // && binds tighter than ||, so this is the negation of the redirect test below;
                // the editor is never rendered for AccountID "0" without an SAP account.
                if (SAPAccounts != null && SAPAccounts.Any() || AccountID != "0")
                {
                    authorizedBuilder.OpenComponent<TeltaZa.Client.Pages.Manage.Accounts.Account>(3);
                    authorizedBuilder.AddAttribute(4, "AccountID", AccountID);
                    authorizedBuilder.AddAttribute(5, "SAPAccounts", SAPAccounts);
                    authorizedBuilder.AddAttribute(6, "SAPAccountName", SAPAccountName);
                    authorizedBuilder.AddAttribute(7, "EditingUserType", UserType.SalesRepresentative);
                    authorizedBuilder.CloseComponent();
                }
            }));
            builder.AddAttribute(8, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorizedBuilder =>
            {
                notAuthorizedBuilder.OpenComponent<HomeRedirect>(9);
                notAuthorizedBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        [Parameter]
        public string AccountID { get; set; }

        private string SAPAccountName { get; set; }
        private List<ExtranetSAPAccountNumber> SAPAccounts { get; set; }

        protected override async Task OnInitializedAsync()
        {
            var queryStrings = QueryHelpers.ParseQuery(navManager.ToAbsoluteUri(navManager.Uri).Query);

            if (queryStrings.TryGetValue("SAPNumber", out StringValues SAPNumber))
            {
                SAPAccounts = new List<ExtranetSAPAccountNumber>
                {
                    new ExtranetSAPAccountNumber
                    {
                        // If SAPNumber appears more than once, only its first value is used.
                        SAPAccountNumber = SAPNumber.First(),
                        OrderEntry = true
                    }
                };
            }

            if (queryStrings.TryGetValue("SAPName", out StringValues SAPName))
            {
                SAPAccountName = SAPName.First();
            }

            // For example, "/Reptools/Account/0" with no SAPNumber ends up on the search page.
            if ((SAPAccounts == null || !SAPAccounts.Any()) && AccountID == "0")
            {
                navManager.NavigateTo("/Reptools/Account/Search", false);
            }
        }

        [Inject] private NavigationManager navManager { get; set; }
    }
}
