/*
 * Shows a product decoration; selecting it records an analytics event with its list context, then
 * opens the product page.
 */
using Microsoft.AspNetCore.Components;

namespace TeltaZa.Client.Shared.Products;

public partial class StyleComponent : ComponentBase
{
    [Parameter]
    public TeltaZa.Shared.Models.Products.ProductDecorationBase product { get; set; } = null!;
    [Parameter]
    public string AnalyticsListId { get; set; } = null!;
    [Parameter]
    public string AnalyticsListName { get; set; } = null!;
    [Parameter]
    public int? AnalyticsListIndex { get; set; }

    private void GoToProduct()
    {
        // Falls back to the style number when the material number is null or empty, e.g. style S1
        // and logo L2 give Product/S1/L2.
        var productId = string.IsNullOrEmpty(product.MaterialNumber) ? product.StyleNumber : product.MaterialNumber;
        var logoId = product.LogoNumber;

        // A missing list index is reported as 0.
        analytics.TrackSelectItemEvent(AnalyticsListId, AnalyticsListName, AnalyticsListIndex ?? 0, product);
        NavigationManager.NavigateTo("Product/" + productId + "/" + logoId);
    }

    [Inject] private Code.Analytics analytics { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
}
