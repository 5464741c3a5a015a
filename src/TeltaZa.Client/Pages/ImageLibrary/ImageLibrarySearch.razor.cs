/*
 * Fetches product assets matching the search term from the server API and keeps them for the page,
 * optionally only those whose file name contains "_LFS_".
 */
using System.Net.Http.Json;
using System.Text.Json;
using TeltaZa.Shared.Models.Products;
using Microsoft.AspNetCore.Components;

namespace TeltaZa.Client.Pages.ImageLibrary;

[Route("/ImageLibrary")]
public partial class ImageLibrarySearch : ComponentBase
{
    [Inject]
    private HttpClient httpClient { get; set; }

    private bool searchIsLoading = false;
    private bool acceptedTerms = false;

    private string searchTerm = string.Empty;
    private bool onlyLFS = false;

    private List<ProductAsset> assets = new List<ProductAsset>();

    private async Task Search()
    {
        try
        {
            searchIsLoading = true;

            List<ProductAsset> a = new();
            // JSON property names in the response are matched regardless of case.
            a = await httpClient.GetFromJsonAsync<List<ProductAsset>>("/apis/Product/ProductAssetSearch/" + searchTerm, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

            if (onlyLFS)
            {
                // Contains is ordinal and case-sensitive, so a name containing "_lfs_" is dropped.
                assets = a.Where(x => x.FileName.Contains("_LFS_")).ToList();
            }
            else
            {
                assets = a;
            }
            StateHasChanged();
        }
        finally
        {
            // Runs even when the request throws, so the loading flag is cleared before the
            // exception leaves the method.
            searchIsLoading = false;
        }
    }
}
