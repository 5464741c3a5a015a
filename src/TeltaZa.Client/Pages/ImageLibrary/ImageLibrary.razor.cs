/*
 * Fetches the image assets for one product style and shows them in an image results list once any
 * have arrived. The route's Style is first mapped to a base style. On every parameter change that
 * base style is requested as JSON from the product assets endpoint, and the reply is stored in the
 * list the render tree reads.
 */
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Shared.Models.Products;
using System.Net.Http.Json;
using TeltaZa.Client.Code;

namespace TeltaZa.Client.Pages.ImageLibrary
{
    [Route("/ImageLibrary/{Style}")]
    public class ImageLibrary : ComponentBase
    {
        [Parameter] public string Style { get; set; } = null!;
        [Inject] IJSRuntime js { get; set; } = null!;
        [Inject] AppState appState { get; set; } = null!;
        [Inject] NavigationManager navigationManager { get; set; } = null!;
        [Inject] HttpClient httpClient { get; set; } = null!;


        string baseStyle = null!;
        bool showPopUp = false;
        List<ProductAsset> assets = new List<ProductAsset>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Renders nothing while the list is empty, which includes the time before the first
            // fetch completes.
            if (assets.Count > 0)
            {
                builder.OpenComponent<ImageLibraryResults>(0);
                builder.AddAttribute(1, "productAssets", assets);
                builder.AddAttribute(2, "showDownloadToggle", false);
                builder.CloseComponent();
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            baseStyle = "";
            // A leading "B" becomes "M" and a leading "W" becomes "L", keeping the rest: "B1234"
            // gives "M1234". Any other first letter gives "" here, so the next line falls back to
            // Style unchanged.
            baseStyle = Style.Substring(0, 1) == "B" ? "M" + Style.Substring(1) :
                        Style.Substring(0, 1) == "W" ? "L" + Style.Substring(1) : "";
            baseStyle = baseStyle == "" ? Style : baseStyle;

            var result = await httpClient.GetFromJsonAsync<List<ProductAsset>>("apis/Product/ProductAssets/" + baseStyle, new System.Text.Json.JsonSerializerOptions { 
                PropertyNameCaseInsensitive = true
            });

            // A null JSON reply becomes an empty list, so the page renders nothing.
            assets = result == null ?  new() : result;
        }
    }
}
