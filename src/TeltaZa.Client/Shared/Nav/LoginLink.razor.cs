/*
 * Renders a sign-in link whose target carries the current page as an escaped return address,
 * recomputed on every navigation event.
 */
using Microsoft.AspNetCore.Components;
using System;

namespace TeltaZa.Client.Shared.Nav;

public partial class LoginLink : ComponentBase
{
    [Inject] private NavigationManager NavManager { get; set; } = null!;

    [Parameter]
    public string Text { get; set; } = "Sign in";
    [Parameter]
    public string Class { get; set; } = string.Empty;

    private string href => $"bff/login?returnUrl={_returnUrl}";
    private string _returnUrl = "/";

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Runs once directly so the first render already has the correct return address.
        HandleLocationChange(null, null);
        NavManager.LocationChanged += HandleLocationChange;
    }

    private void HandleLocationChange(object? sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs? args)
    {
        var relativeUrl = NavManager.ToBaseRelativePath(NavManager.Uri);
        // Example: relative path orders/5 becomes /orders/5, escaped to %2Forders%2F5.
        _returnUrl = Uri.EscapeDataString($"/{relativeUrl}");
        StateHasChanged();
    }
}
