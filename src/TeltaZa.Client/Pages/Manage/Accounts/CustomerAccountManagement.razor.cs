using TeltaZa.Shared.Authorization;
using TeltaZa.Shared.Enums.Account;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

using System;

namespace TeltaZa.Client.Pages.Manage.Accounts
{
      /// <summary>
      /// Owner-facing route for a single account. Unless the user owns the account or passes the
      /// "AtLeastCustomerService" check, they are redirected home.
      /// </summary>
      [Route("/User/Account/{AccountID}")]
    public class CustomerAccountManagement : ComponentBase
    {
        [Parameter]
        public string AccountID { get; set; }
		[Inject] private IAuthorizationService authService { get; set; }
		[Inject] private AuthenticationStateProvider authStateProvider { get; set; }
		[Inject] private NavigationManager navManager { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<Account>(0);
			builder.AddAttribute(1, "AccountID", AccountID);
			builder.AddAttribute(2, "EditingUserType", UserType.Customer);
			builder.CloseComponent();
		}

		/// <summary>
		/// Runs after the Account component has been set up in the first render. A failed check
		/// redirects home rather than blocking that render.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			int accountID;
			var authState = await authStateProvider.GetAuthenticationStateAsync();
			// if this is a customer, they can only see their account.
			if (authState != null && !string.IsNullOrEmpty(AccountID) && int.TryParse(AccountID, out accountID) && accountID > 0)
			{
				// Only let customer service and above, and the actual owner, view this.
				if (accountID != authState.User.AccountID())
				{
					// A user viewing someone else's account stays on the page only if they pass
					// the "AtLeastCustomerService" check.
					if (!await authService.AuthorizedFor(authState.User, "AtLeastCustomerService"))
					{
						navManager.NavigateTo("/");
					}
				}
			}
			else
			{
				// if they can't see it, redirect them to home.
				navManager.NavigateTo("/");
			}
		}
	}
}
