using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;

namespace TeltaZa.Client.Code;

/// <summary>
/// A page whose links to "#id" anchors scroll to that element: the router does not scroll to a
/// URL fragment, so this does after the first render and after each navigation on the page.
/// </summary>
public abstract class FragmentNavigationBase : ComponentBase, IDisposable
{
    [Inject] private NavigationManager FragmentNavigationManager { get; set; } = default!;
    [Inject] private IJSRuntime FragmentJS { get; set; } = default!;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            FragmentNavigationManager.LocationChanged += OnLocationChanged;
            await ScrollToFragment();
        }
    }

    private async void OnLocationChanged(object? sender, LocationChangedEventArgs e) => await ScrollToFragment();

    private async Task ScrollToFragment()
    {
        var uri = new Uri(FragmentNavigationManager.Uri);
        var id = Uri.UnescapeDataString(uri.Fragment.TrimStart('#'));
        if (id.Length > 0)
            await FragmentJS.InvokeVoidAsync("scrollToElementId", id);
    }

    void IDisposable.Dispose() => FragmentNavigationManager.LocationChanged -= OnLocationChanged;
}
