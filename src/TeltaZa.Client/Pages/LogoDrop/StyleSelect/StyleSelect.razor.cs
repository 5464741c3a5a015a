/*
 * Looks up a style or material number through the logo StyleColors endpoint and keeps the returned
 * colours as MaterialFamily, which it also hands to the page. SetStyleFromParameter runs the same
 * lookup and then picks the colour whose code follows the first eight characters. Clear resets the
 * local state and lets the page clear its own.
 */
using System.Net.Http.Json;

using Microsoft.AspNetCore.Components;

using TeltaZa.Shared.Models.Products;

namespace TeltaZa.Client.Pages.LogoDrop.StyleSelect
{
    /// <summary>
    /// The logo drop's garment picker: a style (or material) number is looked up, its colours go to
    /// the page as the material family, and the colour chosen goes to the page as the garment.
    /// </summary>
    public partial class StyleSelect
    {
        [Inject]
        private HttpClient httpClient { get; set; } = default!;

        [Parameter, EditorRequired]
        public ProductSearchResult? MaterialColor { get; set; }

        [Parameter, EditorRequired]
        public Func<ProductSearchResult, Task> OnMaterialColorChange { get; set; } = default!;

        [Parameter, EditorRequired]
        public Action<List<ProductSearchResult>> OnMaterialFamilyChange { get; set; } = default!;

        [Parameter, EditorRequired]
        public Action ClearForm { get; set; } = default!;

        private LogoDropTraining.StyleSearchForm Form { get; set; } = new();

        private List<ProductSearchResult>? MaterialFamily { get; set; }

        private bool StyleIsLoading { get; set; } = false;

        private string? Message { get; set; }

        /// <summary>
        /// Looks up the style of a style or material number; a material number also chooses its
        /// colour.
        /// </summary>
        public async Task SetStyleFromParameter(string Material)
        {
            Form.Style = Material;
            await SearchStyleAsync();
            // Characters from index 8 onward form the colour code, so "12345678AB" gives "AB";
            // eight characters or fewer give null.
            var colorCode = Material.Length > 8 ? Material[8..] : null;
            // MaterialFamily is null when the lookup failed, so no colour is chosen then.
            var materialColor = MaterialFamily?.FirstOrDefault(x => string.Equals(x.ColorCode, colorCode, StringComparison.OrdinalIgnoreCase));
            if (materialColor is not null)
                await OnMaterialColorChange.Invoke(materialColor);
        }

        private async Task SearchStyleAsync()
        {
            try
            {
                StyleIsLoading = true;
                Message = null;
                MaterialFamily = null;
                // Renders before awaiting, so the loading state and emptied list show during the
                // request.
                StateHasChanged();
                // Trimmed and escaped so the input travels as a single path segment.
                var response = await httpClient.GetAsync($"/apis/logo/StyleColors/{Uri.EscapeDataString(Form.Style.Trim())}");
                if (response.IsSuccessStatusCode)
                {
                    // A null body becomes an empty list, so the page never receives null.
                    MaterialFamily = await response.Content.ReadFromJsonAsync<List<ProductSearchResult>>() ?? new();
                    OnMaterialFamilyChange.Invoke(MaterialFamily);
                }
                else
                {
                    Message = $"No style found for '{Form.Style}'.";
                }
            }
            catch (Exception)
            {
                // Also catches network and JSON errors, leaving MaterialFamily null and the page
                // unnotified.
                Message = "The style could not be loaded.";
            }
            finally
            {
                StyleIsLoading = false;
                StateHasChanged();
            }
        }

        private void Clear()
        {
            // A fresh form empties the style input.
            Form = new();
            MaterialFamily = null;
            Message = null;
            ClearForm.Invoke();
        }
    }
}
