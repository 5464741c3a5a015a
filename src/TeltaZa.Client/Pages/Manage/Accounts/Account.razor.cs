/*
 * Shows, creates and edits one account, with its SAP account numbers and their cart validations,
 * through an HTTP API. On initialisation an AccountID of "0" starts an empty form in edit mode,
 * while any other id loads the account into AccountDetails and edits a clone of it in AccountForm.
 * Submitting pads SAP numbers, runs data-annotation validation through the EditContext and checks
 * a changed login or email against the server. It then posts a new account, or puts the changes
 * and reloads. EditingUserType steers the fetch query, the email check and the page reached after
 * creation.
 */
using TeltaZa.Shared.Enums.Account;
using TeltaZa.Shared.Models.Account;
using FluentValidation.Validators;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;

namespace TeltaZa.Client.Pages.Manage.Accounts
{
    public partial class Account
    {
        /// <summary>
        /// Parsed as an integer on initialisation; "0" means a new account is being created, and
        /// submission compares against "0" to choose create or modify.
        /// </summary>
        [Parameter, EditorRequired]
        public string AccountID { get; set; }

        [Parameter]
        public string SAPAccountName { get; set; }

        [Parameter]
        public List<ExtranetSAPAccountNumber>? SAPAccounts { get; set; }

        /// <summary>
        /// Defaults to Customer. It is sent with the fetch, decides whether the email check runs
        /// and picks the path prefix after creation.
        /// </summary>
        [Parameter]
        public UserType EditingUserType { get; set; } = UserType.Customer;

        /// <summary>
        /// Pairs each loaded SAP account with its cart validation; rebuilt on every fetch and
        /// filtered when editing is cancelled.
        /// </summary>
        public List<AccountWithValidation> SAPCartValidations { get; set; } = new List<AccountWithValidation>();


        protected override async Task OnInitializedAsync()
        {
            int accIdInt = 0;
            // An empty, non-numeric or negative id sends the user to the site root.
            if(string.IsNullOrEmpty(AccountID) || !Int32.TryParse(AccountID, out accIdInt) || accIdInt < 0) { navManager.NavigateTo("/", false, false); }

            // A new account starts in edit mode with two empty details objects. The form uses the
            // SAPAccounts list passed in as the same list object, or a fresh list when none was
            // given.
            if(accIdInt == 0)
            {
                EditActive = true;
                CreatingNewAccount = true;
                AccountForm = new AccountDetail();
                AccountDetails = new AccountDetail();
                AccountForm.SAPAccounts = SAPAccounts ?? new List<ExtranetSAPAccountNumber>();
            }
            else { await FetchAccountDetailsAsync(); }
            // An account that could not be loaded (unknown, or not the caller's to see) shows nothing.
            if (AccountForm == null) { return; }

            // For a sales representative, the SAP account name passed in replaces the name on both copies, so
            // display and form agree.
            if(EditingUserType == UserType.SalesRepresentative && !string.IsNullOrEmpty(SAPAccountName))
            {
                AccountDetails.Name = SAPAccountName;
                AccountForm.Name = SAPAccountName;
            }
            

            // Built only after AccountForm holds its final values, because the context is bound to
            // that instance.
            NewEditContext();
        }

        /// <summary>
        /// The form validates the AccountForm being edited, so the context is made again whenever
        /// AccountForm is replaced by a fresh clone and editing starts.
        /// </summary>
        private void NewEditContext()
        {
            editContext = new EditContext(AccountForm);
            // Field validation lives with the EditContext rather than a validator component in the
            // form: the form is hidden while a submission is checked, and a disposed
            // DataAnnotationsValidator takes its messages with it.
            editContext.EnableDataAnnotationsValidation(serviceProvider);
            // Submission adds server-side uniqueness errors here, next to the data-annotation
            // messages of the same context.
            messageStore = new ValidationMessageStore(editContext);
        }

        private EditContext editContext;
        private ValidationMessageStore messageStore;


        /// <summary>
        /// Page-level error messages, separate from field messages; several steps clear it before
        /// adding their own.
        /// </summary>
        private List<string> PageErrors = new();

        private bool EditActive;
        private bool CreatingNewAccount;
        private bool AccountIsLoading;
        private bool CartIsResetting;
        private bool CartResetHadError;

        /// <summary>
        /// The last copy loaded from the server, used as the baseline for change checks and for
        /// cancelling.
        /// </summary>
        private AccountDetail? AccountDetails;
        /// <summary>
        /// The clone being edited and validated; replaced whenever editing is cancelled or data is
        /// fetched again.
        /// </summary>
        private AccountDetail? AccountForm;

        /// <summary>
        /// Entering edit mode gives the form its own list via ToList, but the entries inside it are
        /// still shared. Cancelling discards edits by re-cloning the saved details and dropping the
        /// table rows of SAP accounts that were added but not saved.
        /// </summary>
        private void SetEditState(bool IsActive)
        {
            EditActive = IsActive;
            if (IsActive)
            {
                AccountForm.SAPAccounts = EditingUserType == UserType.SalesRepresentative && AccountID == "0" ?
                    SAPAccounts?.ToList() ?? new List<ExtranetSAPAccountNumber>() : AccountDetails.SAPAccounts.ToList();
                NewEditContext();
            }
            else
            {
                AccountForm = AccountDetails?.Clone();
                SAPCartValidations = SAPCartValidations.Where(x => AccountDetails.SAPAccounts.Contains(x.Account)).ToList();
            }
        }

        /// <summary>
        /// Pads each SAP account number to ten characters with leading zeros in place, e.g. "12345"
        /// becomes "0000012345"; numbers already ten or more characters long stay as they are.
        /// </summary>
        private void CleanForm(ref AccountDetail Form)
        {
            Form.SAPAccounts.ForEach(x =>
            {
                x.SAPAccountNumber = x.SAPAccountNumber.PadLeft(10, '0');
            });
        }
        
        
        /// <summary>
        /// AccountIsLoading covers the whole check-and-save sequence and is reset in finally, even
        /// after an exception.
        /// </summary>
        private async Task SubmitFormAsync()
        {
            AccountIsLoading= true;
            try
            {
                messageStore.Clear();
                PageErrors.Clear();

                // Padding runs before validation, so rules and the saved payload see the
                // ten-character numbers.
                CleanForm(ref AccountForm);

                // With no edit context the submission counts as invalid.
                bool submissionIsValid = editContext?.Validate() ?? false;

                //Login Uniqueness Validation
                if (!string.IsNullOrEmpty(AccountForm.Login) && AccountForm.Login.Trim() != AccountDetails.Login.Trim())
                {
                    if (!(await LoginIsUniqueAsync()))
                    {
                        messageStore?.Add(() => AccountForm.Login, "Login is already taken. Please provide a different login.");
                        submissionIsValid = false;
                    }
                }
                //Email Uniqueness Validation
                if(EditingUserType != UserType.Administrator)
                {
                    // Administrators skip the email uniqueness check.
                    if(!string.IsNullOrEmpty(AccountForm.Email) && AccountForm.Email.Trim() != AccountDetails.Email.Trim()) 
                    {
                        if (!(await EmailIsUniqueAsync()))
                        {
                            messageStore?.Add(() => AccountForm.Email, "Email is already taken. Please provide a different email address.");
                            submissionIsValid = false;
                        }
                    }
                }

                // Creation or modification runs only when data annotations and the uniqueness
                // checks all passed.
                if (submissionIsValid)
                {
                    if (AccountID == "0") { await CreateAccount(); }
                    else { await ModifyAccount(); }
                }
                
            }
            catch(Exception ex)
            {
                PageErrors.Add("An error occured with validating account submission.");
            }
            finally
            {
                AccountIsLoading = false;
            }
        }

        private async Task CreateAccount()
        {
            try
            {
                // The response body is read as the new account's integer id.
                var response = await httpClient.PostAsJsonAsync("account",AccountForm.ToUploadForm());
                if (response.IsSuccessStatusCode)
                {
                    var newAccId = await response.Content.ReadFromJsonAsync<int>();
                    // Administrators go to Manage, sales representatives to RepTools and everyone
                    // else to User; e.g. an administrator creating account 42 lands on
                    // /Manage/Account/42 with a full page load.
                    var urlBase = EditingUserType == UserType.Administrator ? "Manage" : EditingUserType == UserType.SalesRepresentative ? "RepTools" : "User";
                    navManager.NavigateTo($"/{urlBase}/Account/{newAccId}", true);
                }
                else { PageErrors.Add("An error occured with account creation."); }
            }
            catch(Exception ex)
            {
                PageErrors.Add("An error occured with account creation.");
            }
        }

        private async Task ModifyAccount()
        {
            try
            {
                var postForm = AccountForm.ToUploadForm();

                var response = await httpClient.PutAsJsonAsync("account", postForm);
                if (response.IsSuccessStatusCode)
                {
                    // Leaving edit mode first re-clones the old details; the fetch that follows
                    // then replaces both copies with what the server now holds.
                    SetEditState(false);
                    await FetchAccountDetailsAsync();
                }
                else
                {
                    PageErrors.Clear();
                    PageErrors.Add($"An error occured with modifying account {AccountForm.ID}.");
                }
            }
            catch
            {
                PageErrors.Clear();
                PageErrors.Add($"An error occured with modifying account {AccountForm.ID}.");
            }
            
        }

        private async Task ResetAccountCart()
        {
            try
            {
                // The error flag is cleared at the start so a failure from an earlier attempt is
                // not shown while this one runs.
                CartIsResetting = true;
                CartResetHadError = false;

                var resetResults = await httpClient.DeleteAsync($"account/{AccountDetails.ID}/cart");
                if (!resetResults.IsSuccessStatusCode)
                {
                    CartResetHadError = true;
                }
            }
            catch(Exception ex)
            {
                CartResetHadError = true;
            }
            finally
            {
                CartIsResetting = false;
            }
            
        }


        #region Data Fetchers and Inject Services
        private async Task FetchAccountDetailsAsync()
        {
            // If the request fails, AccountDetails and AccountForm keep their previous values; on
            // first load they stay null and the page shows nothing.
            AccountIsLoading = true;
            // The user type is sent as its enum name, e.g. UserPageType=Administrator.
            var response = await httpClient.GetAsync($"account/{AccountID}?UserPageType={EditingUserType}");
            if(response.IsSuccessStatusCode)
            {
                AccountDetails = await response.Content.ReadFromJsonAsync<AccountDetail>();
                AccountForm = AccountDetails?.Clone();
            }
            if (AccountDetails != null) { await GetCartValidationAsync(); }
            AccountIsLoading = false;
        }

        /// <summary>
        /// Sends the account's SAP numbers as one comma-separated query value, e.g.
        /// "0000012345,0000067890". If the request fails, the previous SAPCartValidations are kept.
        /// </summary>
        private async Task GetCartValidationAsync()
        {
            var accounts = AccountDetails.SAPAccounts.Select(x => x.SAPAccountNumber).ToList();
            if(accounts.Count > 0)
            {
                var joinedAccounts = string.Join(",", accounts);
                var output = await httpClient.GetAsync("api/SAPAccount/CartValidation?SAPAccounts=" + joinedAccounts);
                if(output.IsSuccessStatusCode)
                {
                    List<SAPCartValidation> validations = await output.Content.ReadFromJsonAsync<List<SAPCartValidation>>();

                    // An inner join on the SAP number, so accounts with no matching validation in
                    // the response get no row.
                    SAPCartValidations = AccountDetails.SAPAccounts.Join(validations, 
                        a => a.SAPAccountNumber, c => c.SAPCustomerNumber, (a,c) => new AccountWithValidation { Account = a, CartValidation = c})
                        .ToList();
                }
            }
            else
            {
                // With no SAP accounts the join over an empty list yields an empty list, clearing
                // any earlier rows.
                List<SAPCartValidation> validations = new List<SAPCartValidation>();

                SAPCartValidations = AccountDetails.SAPAccounts.Join(validations,
                    a => a.SAPAccountNumber, c => c.SAPCustomerNumber, (a, c) => new AccountWithValidation { Account = a, CartValidation = c })
                    .ToList();
            }
        }

        /// <summary>
        /// The endpoint reports whether the login exists, so its answer is negated; a failed
        /// request counts as not unique and adds a page error.
        /// </summary>
        private async Task<bool> LoginIsUniqueAsync()
        {
            PageErrors.Clear();
            var response = await httpClient.GetAsync($"account/login/exists?login={Uri.EscapeDataString(AccountForm.Login)}");
            if (response.IsSuccessStatusCode) { return !(await response.Content.ReadFromJsonAsync<bool>()); }
            else { PageErrors.Add("Error in checking login uniqueness."); return false; }
        }

        /// <summary>
        /// Same pattern as the login check: the existence answer is negated, and a failed request
        /// adds a page error and returns false.
        /// </summary>
        private async Task<bool> EmailIsUniqueAsync()
        {
            PageErrors.Clear();
            var response = await httpClient.GetAsync($"account/email/exists?email={Uri.EscapeDataString(AccountForm.Email)}");
            if (response.IsSuccessStatusCode) { return !(await response.Content.ReadFromJsonAsync<bool>()); }
            else { PageErrors.Add("Error in checking email uniqueness."); return false; }
        }



        [Inject] private NavigationManager navManager { get; set; }
        [Inject] private AuthenticationStateProvider authStateProvider { get; set; }
        [Inject] private HttpClient httpClient { get; set; }
        /// <summary>
        /// Passed to EnableDataAnnotationsValidation so validation can resolve services.
        /// </summary>
        [Inject] private IServiceProvider serviceProvider { get; set; }
        #endregion
    }
}
