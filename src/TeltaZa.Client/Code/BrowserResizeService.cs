using Microsoft.JSInterop;

namespace TeltaZa.Client.Code;

/// <summary>
/// The browser window's inner width, and OnResize after the window is resized. site.js calls
/// OnBrowserResize on this instance, registered through browserResize.register on first use.
/// </summary>
public class BrowserResizeService : IAsyncDisposable
{
    private readonly IJSRuntime _js;
    private DotNetObjectReference<BrowserResizeService>? _reference;

    public event Func<Task>? OnResize;

    public BrowserResizeService(IJSRuntime js)
    {
        _js = js;
    }

    public async Task<int> GetInnerWidth()
    {
        if (_reference is null)
        {
            _reference = DotNetObjectReference.Create(this);
            await _js.InvokeVoidAsync("browserResize.register", _reference);
        }
        return await _js.InvokeAsync<int>("browserResize.getInnerWidth");
    }

    [JSInvokable]
    public async Task OnBrowserResize()
    {
        if (OnResize is not null)
            foreach (var handler in OnResize.GetInvocationList().Cast<Func<Task>>())
                await handler();
    }

    public async ValueTask DisposeAsync()
    {
        if (_reference is not null)
        {
            try { await _js.InvokeVoidAsync("browserResize.unregister"); } catch (JSDisconnectedException) { }
            _reference.Dispose();
        }
    }
}
