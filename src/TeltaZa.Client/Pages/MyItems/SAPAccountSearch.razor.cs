/*
 * Holds a list of SAP accounts loaded on demand and reports the chosen account to the parent
 * through OnSAPAccountSelection. After the first render, and whenever Init is called, the list is
 * reset to an empty response. FetchSAPAccountsAsync fills it from the server and assigns the first
 * result to CurrentSAPAccount. That setter raises the callback only when the selected number
 * changes.
 */
using System.Net.Http.Json;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.General;
using Microsoft.AspNetCore.Components;

namespace TeltaZa.Client.Pages.MyItems
{
    public partial class SAPAccountSearch
    {
        [Inject]
        private HttpClient httpClient { get; set; } = default!;
        private bool SAPAccountIsLoading { get; set; }
        private SAPAccount? _currentSAPAccount;
        private string? SAPAccountNumberDebounce;

        private SAPAccount? CurrentSAPAccount
        {
            get => _currentSAPAccount;
            set
            {
                // The returned task is discarded, so the selection callback runs without being
                // awaited by whoever assigned the property.
                _ = SetSAPAccountAsync(value!);
            }
        }
        private ApiResponseResult<List<SAPAccount>>? SAPAccountsResponse { get; set; }

        public string? SAPAccountNumber { get; set; }
        
        [Parameter]
        public EventCallback<SAPAccount> OnSAPAccountSelection { get; set; }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender == true)
            {
                await FetchEmptySAPAccountList();
                base.StateHasChanged();
            }
        }

        /// <summary>
        /// The task is discarded. FetchEmptySAPAccountList contains no await, so the reset still
        /// finishes before Init returns.
        /// </summary>
        public void Init() => FetchEmptySAPAccountList();

        public async Task FetchEmptySAPAccountList()
        {
            // Any earlier results are replaced with an empty list, and Success is not set here.
            SAPAccountsResponse = new ApiResponseResult<List<SAPAccount>>
            {
                Message = "",
                Result = new List<SAPAccount>() 
            };
            StateHasChanged();
        }

        private async Task SetSAPAccountAsync(SAPAccount SAPAccount)
        {
            // A null account, a blank SAPNumber, or the number already selected is ignored. A
            // repeat fetch that returns the same first account therefore raises no second
            // callback.
            if (SAPAccount is null || String.IsNullOrEmpty(SAPAccount.SAPNumber) || _currentSAPAccount?.SAPNumber == SAPAccount.SAPNumber)
            {
                return;
            }
            _currentSAPAccount = SAPAccount;
            await OnSAPAccountSelection.InvokeAsync(SAPAccount);
        }

        /// <summary>
        /// Loads accounts for the given id and selects the first one in server order. The id is
        /// appended unencoded. The body is read only on a success status; the spinner is cleared
        /// even when the request fails.
        /// </summary>
        public async Task FetchSAPAccountsAsync(string accountId)
        {
            SAPAccountIsLoading = true;
            StateHasChanged();
            try
            {
                var response = await httpClient.GetAsync("/apis/crm/AccountAccessLogod?id=" + accountId);

                SAPAccountsResponse = new ApiResponseResult<List<SAPAccount>>
                {
                    Success = response.IsSuccessStatusCode,
                    Message = response.RequestMessage?.ToString() ?? "",
                    Result = (response.IsSuccessStatusCode ? await response.Content.ReadFromJsonAsync<List<SAPAccount>>() : null) ?? new List<SAPAccount>()
                };
                // Selection goes through the setter, so the callback may still be running when the
                // finally block clears the spinner.
                if (SAPAccountsResponse.Result.Count > 0)
                {
                    CurrentSAPAccount = SAPAccountsResponse.Result.First();
                }
            }
            finally
            {
                SAPAccountIsLoading = false;
                StateHasChanged();
            }
        }
    }
}
