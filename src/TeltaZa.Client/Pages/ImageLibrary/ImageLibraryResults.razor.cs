/*
 * Lists product assets with a view and a download action for each, plus a multi-select download
 * when enabled. Viewing builds an image-server URL for the download type and opens it in a new
 * tab. Downloading fetches the asset's bytes from the app's API as base64 text and passes a data
 * URL to a JS DownloadFile function.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using TeltaZa.Shared.Models.Products;

namespace TeltaZa.Client.Pages.ImageLibrary
{
    /// <summary>
    /// The assets found, each with view and download; with showDownloadToggle the user may tick
    /// several and download them together.
    /// </summary>
    public partial class ImageLibraryResults : ComponentBase
    {
        [Parameter] public List<ProductAsset> productAssets { get; set; } = new();
        [Parameter] public bool showDownloadToggle { get; set; }
        [Inject] IJSRuntime js { get; set; } = null!;
        [Inject] HttpClient httpClient { get; set; } = null!;

        /// <summary>
        /// Holds the ticked assets; DownloadSelected reads it and OnParametersSet trims it.
        /// </summary>
        private readonly HashSet<ProductAsset> selected = new();

        /// <summary>A new search's assets come unticked: only ticks on assets still shown stay.</summary>
        protected override void OnParametersSet() => selected.IntersectWith(productAssets);

        private async Task DownloadSelected()
        {
            // Iterating productAssets rather than the set downloads the assets in displayed order,
            // one after another, each as its own DnldType.
            foreach (var asset in productAssets.Where(selected.Contains))
                await DownloadImage(asset, asset.DnldType);
        }

        private async Task DownloadImage(ProductAsset asset, DnldType type)
        {
            // Each type maps to its MIME type at index 0 and its file extension at index 1.
            var fileTypes = new Dictionary<DnldType, string[]>{
                { DnldType.Lifestyle, new string[] {"image/jpeg", "jpg" } },
                { DnldType.HighResWhite, new string[] { "image/jpeg", "jpg" } },
                { DnldType.HighResClear, new string[] { "image/tiff", "tiff" } },
                { DnldType.ProductInsideWhite, new string[] { "image/png", "png" } },
                { DnldType.GIF, new string[] { "image/gif", "gif" } },
                { DnldType.MP4, new string[] { "video/mp4", "mp4" } },

            };

            // The response body is placed unchanged after ";base64," in the data URL, so it must
            // be base64 text.
            var content = await (await httpClient.GetAsync($"api/product/GetS7AssetBytes/{asset.FileName}/{(int)type}")).Content.ReadAsStringAsync();
            // Example: FileName "X" with HighResClear gives "X.tiff" and a data URL starting
            // "data:image/tiff;base64,".
            string filenamePdf = asset.FileName + "." + fileTypes.GetValueOrDefault(type)![1];
            await js.InvokeAsync<object>(
                "DownloadFile",
                filenamePdf,
                "data:" + fileTypes.GetValueOrDefault(type)![0] + ";base64," + content);
        }

        private async Task ViewImage(string AssetName, DnldType type)
        {
            string isUrlEncoded = ImageUrl(AssetName, type);
            // Calls window.open with target _blank, so the asset opens in a new tab.
            await js.InvokeVoidAsync("open", isUrlEncoded, "_blank");
        }

        private string ImageUrl(string AssetName, DnldType type)
        {
            string url = "";
            // Names containing "_LFS_" are scaled with scl=1.6, others with scl=1; Lifestyle
            // ignores this and always uses scl=3.
            string linearFitScaleString = AssetName.Contains("_LFS_") ? "&scl=1.6" : "&scl=1";

            // Lifestyle requests print resolution 72 and the other image types 300. HighResClear
            // asks for TIFF and ProductInsideWhite for PNG with alpha. GIF and MP4 come from
            // content folders with their extension appended. A type with no case returns an empty
            // string.
            switch (type)
            {
                case DnldType.ProductInsideWhiteAuto:
                    url = "https://s7d4.scene7.com/is/image/TorteNia/" + AssetName + "?printRes=300" + linearFitScaleString;
                    break;

                case DnldType.Lifestyle:
                    url = "https://s7d4.scene7.com/is/image/TorteNia/" + AssetName + "?printRes=72&scl=3";
                    break;

                case DnldType.HighResWhite:
                    url = "https://s7d4.scene7.com/is/image/TorteNia/" + AssetName + "?printRes=300" + linearFitScaleString;
                    break;

                case DnldType.HighResClear:
                    url = "https://s7d4.scene7.com/is/image/TorteNia/" + AssetName + "?fmt=tif&printRes=300" + linearFitScaleString; 
                    break;

                case DnldType.ProductInsideWhite:
                    url = "https://s7d4.scene7.com/is/image/TorteNia/" + AssetName + "?fmt=png-alpha&printRes=300" + linearFitScaleString;
                    break;

                case DnldType.GIF:
                    url = "https://s7d4.scene7.com/is/content/TorteNia/GIFs/" + AssetName + ".gif";
                    break;

                case DnldType.MP4:
                    url = "https://s7d4.scene7.com/is/content/TorteNia/Videos/" + AssetName + ".mp4";
                    break;
            }

            return url;

        }
    }
}
