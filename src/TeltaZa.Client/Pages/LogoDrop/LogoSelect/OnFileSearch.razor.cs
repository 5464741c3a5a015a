/*
 * Searches every logo on file using the filter text from LogoSearchAll and keeps the results in
 * LogosResponse for display. It then passes the first match to the parent through
 * OnLogoForRenderChange. SearchAllIsLoading brackets the request.
 */
using Microsoft.AspNetCore.Components;

using TeltaZa.Shared.Models.Logos;
using System.Net.Http.Json;

namespace TeltaZa.Client.Pages.LogoDrop.LogoSelect
{
    public partial class OnFileSearch
    {
        [Inject]
        private HttpClient httpClient { get; set; } = default!;

        [Parameter, EditorRequired]
        public PageFlow PageFlowControl { get; set; }

        [Parameter, EditorRequired]
        public StoredLogo LogoForRender { get; set; }

        [Parameter, EditorRequired]
        public Func<StoredLogo, Task> OnLogoForRenderChange { get; set; }

        private Validation.LogoSearchAll LogoSearchAll { get; set; } = new();

        private Validation.LogoSearchSingle LogoSearchSingle { get; set; } = new();

        private bool SearchAllIsLoading { get; set; } = false;

        private List<StoredLogo>? LogosResponse { get; set; }

        private string? LogoImageResponse { get; set; }

        private async Task HandleValidLogoSearchAsync()
        {
            try
            {
                SearchAllIsLoading = true;
                HttpResponseMessage getLogosResponse = await httpClient.GetAsync($"/apis/logo/LogosOnFileSearch?SearchText={LogoSearchAll.Filter}");

                if (getLogosResponse.IsSuccessStatusCode)
                {
                    var response = await getLogosResponse.Content.ReadFromJsonAsync<List<StoredLogo>>();
                    // A successful reply with a null body becomes an empty list.
                    LogosResponse = response is not null ? response : new List<StoredLogo>();

                    // The parent callback's task is not awaited, so the parent's handling may
                    // still be running when the loading flag is cleared.
                    OnLogoForRenderChange.Invoke(LogosResponse.First());
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after success, a failed status or an exception, so the loading flag always
                // clears and the page rerenders.
                SearchAllIsLoading = false;
                StateHasChanged();
            }
        }
    }
}
