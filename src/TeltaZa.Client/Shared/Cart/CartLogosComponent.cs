/*
 * Renders the cart's cart-level logo additions from CartState in a card and re-renders whenever
 * CartState raises OnCartStateChanged. Account logos go through LogoItemComponent with both the
 * bound logo and the addition; any other addition shows as one line of text. The subscription made
 * in OnInitialized is removed in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TeltaZa.Client.Code;
using TeltaZa.Client.Shared.Cart.Logo;
using TeltaZa.Shared.Models.Logos;

namespace TeltaZa.Client.Shared.Cart;

/// <summary>
/// The logos added at cart level (applied to every display of the cart). Shows nothing while
/// there are none; Remove Logos clears them from the cart header.
/// </summary>
public class CartLogosComponent : ComponentBase, IDisposable
{
    [Inject] private AppState _appState { get; set; } = null!;

    /// <summary>
    /// Changes to the cart made elsewhere, such as the Remove Logos button clearing the additions,
    /// raise this event and so redraw the card.
    /// </summary>
    protected override void OnInitialized() => _appState.CartState.OnCartStateChanged += StateHasChanged;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null list counts as empty, so the whole card is left out both before any logos exist
        // and after they are cleared.
        var additions = _appState.CartState.CartLogoAdditions ?? new();
        if (additions.Count == 0) return;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card mb-3");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card-header d-flex justify-content-between");
        builder.AddMarkupContent(4, "<span class=\"fw-bold\">Logos for every item</span>");
        builder.OpenElement(5, "button");
        builder.AddAttribute(6, "class", "btn btn-sm btn-outline-danger");
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _appState.CartState.ClearCartLogos()));
        builder.AddContent(8, "Remove Logos");
        builder.CloseElement();
        builder.CloseElement();
        foreach (var addition in additions)
        {
            if (addition.AdditionType == LogoAdditionType.AccountLogo)
            {
                builder.OpenComponent<LogoItemComponent>(9);
                builder.AddAttribute(10, "Form", addition.AccountBoundLogo);
                builder.AddAttribute(11, "LogoAdditionForm", addition);
                builder.AddAttribute(12, "IsNewAddition", true);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "card-body");
                // Any addition that is neither an account logo nor a new logo development is shown
                // by its requested logo number.
                builder.AddContent(15, addition.AdditionType == LogoAdditionType.NewLogoDevelopment
                    ? "New logo: " + addition.NewLogoDevelopment.LogoFileName
                    : "Requested logo: " + addition.LogoLinkForm.RequestedLogoNumber);
                builder.CloseElement();
            }
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Without this unsubscribe, CartState would keep calling StateHasChanged on the component
    /// after it has left the page.
    /// </summary>
    public void Dispose() => _appState.CartState.OnCartStateChanged -= StateHasChanged;
}
