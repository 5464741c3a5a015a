/*
 * Drives a page for filling in and sending a program request. On initialisation it loads the rep
 * accounts and picks the first one as the form's sales rep. It then loads that rep's SAP accounts
 * sorted by name and picks the first of those. Choosing a different rep reloads the SAP accounts.
 * Styles are kept in Form.Styles, and submitting posts the whole Form as JSON, recording the
 * outcome in three flags.
 */
using Microsoft.AspNetCore.Components;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.MiscForms;
using System.Net.Http.Json;
using Microsoft.Extensions.Configuration;

namespace TeltaZa.Client.Pages.RepSupport.ProgramRequestForm
{
    [Route("/Reptools/ProgramRequest")]
    public partial class Index : ComponentBase
    {
        [Inject] private IConfiguration config { get; set; }

        [Inject] private HttpClient httpClient { get; set; }

        /// <summary>
        /// Each loading flag is set before its request and cleared in finally, so it returns to
        /// false whether the call succeeds, fails or throws.
        /// </summary>
        bool RepAccountsAreLoading;
        bool SAPAccountsAreLoading;
        List<RepAccount> RepAccounts;
        List<SAPAccount> SAPAccounts;

        /// <summary>
        /// The flags describe one attempt: processing during the post, processed once it ends
        /// either way, and error on a non-success status or an exception.
        /// </summary>
        bool SubmissionIsProcessing = false;
        bool SubmissionHasProcessed = false;
        bool SubmissionHasError = false;
        ProgramRequest Form = new();
        string StyleToAdd = String.Empty;


        void AddStyle()
        {
            // Duplicates are allowed here, and RemoveStyle drops every copy of a value.
            Form.Styles.Add(StyleToAdd);
            StyleToAdd = String.Empty;
            StateHasChanged();
        }

        void RemoveStyle(string StyleToRemove)
        {
            // For example, removing A from [A, B, A] leaves [B].
            Form.Styles.RemoveAll(style => style == StyleToRemove);
            StateHasChanged();
        }

        async Task SetRepAccountAsync(RepAccount RepAccount)
        {
            Form.SalesRep = RepAccount;
            // This replaces the SAP account list and resets the selected SAP account to the first
            // entry of the new list.
            await FetchSAPAccountsAsync(RepAccount.SAPAccountNumber);
        }

        async Task FetchRepAccountsAsync()
        {
            try
            {
                RepAccountsAreLoading = true;

                var httpResponseMessage = await httpClient.GetAsync("/apis/crm/RepAccount");

                // On a non-success status the previous list and selection stay as they were.
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var responseStream = await httpResponseMessage.Content.ReadFromJsonAsync<List<RepAccount>>();
                    RepAccounts = responseStream ?? new();
                    // This is null when the list is empty, which makes OnInitializedAsync skip the
                    // SAP account load.
                    Form.SalesRep = RepAccounts.FirstOrDefault();
                }
            }
            catch (Exception) { return; }
            finally { RepAccountsAreLoading = false; }
        }
        
        async Task FetchSAPAccountsAsync(string RepAccountSAPNumber)
        {
            try
            {
                SAPAccountsAreLoading = true;

                var httpResponseMessage = await httpClient.GetAsync("/apis/crm/AccountAccess/Accounts?id=" + RepAccountSAPNumber);

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var responseStream = await httpResponseMessage.Content.ReadFromJsonAsync<List<SAPAccount>>();
                    SAPAccounts = responseStream.OrderBy(x => x.AccountName).ToList() ?? new();
                    Form.SAPAccount = SAPAccounts.FirstOrDefault();
                }
            }
            catch (Exception) { return; }
            finally { SAPAccountsAreLoading = false; }
        }
        

        async Task SubmitProgramRequestAsync()
        {
            try
            {
                SubmissionIsProcessing = true;
                // Resetting here clears the result of any earlier submission.
                SubmissionHasProcessed = false;
                SubmissionHasError = false;



                var httpResponseMessage = await httpClient.PostAsJsonAsync("/api/ProgramRequest", Form);

                if (!httpResponseMessage.IsSuccessStatusCode)
                {
                    SubmissionHasError = true;
                }
            }
            catch (Exception) { SubmissionHasError = true; return; }
            finally { SubmissionIsProcessing = false; SubmissionHasProcessed = true; }
        }


        protected override async Task OnInitializedAsync()
        {
            await FetchRepAccountsAsync();
            // SAP accounts depend on the chosen rep, so they load only after the reps have loaded
            // and one was selected.
            if (Form.SalesRep is not null) await FetchSAPAccountsAsync(Form.SalesRep.SAPAccountNumber);
        }
    }
}
