/*
 * Shows the cart header's stored start date in an HTML date input and writes a changed date back
 * through CartState. It subscribes to OnCartStateChanged in OnInitialized so that a cart change
 * made elsewhere re-renders it. Dispose removes that subscription.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Client.Code;

namespace TeltaZa.Client.Shared.Cart;

/// <summary>
/// The cart's start date (the header holds it as yyyyMMdd). A new date is stored on the cart and
/// OnStartDateChange is raised; the server keeps it no earlier than the items can ship.
/// </summary>
public class StartDatePickerComponent : ComponentBase, IDisposable
{
    [Inject] private AppState _appState { get; set; } = null!;
    [Parameter] public EventCallback OnStartDateChange { get; set; }

    protected override void OnInitialized() => _appState.CartState.OnCartStateChanged += StateHasChanged;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var stored = _appState.CartState.CartHeader?.CustomerStartDate;
        // The date input needs yyyy-MM-dd, while the header stores yyyyMMdd. A missing or
        // malformed stored value leaves the input empty.
        var value = DateTime.TryParseExact(stored, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date.ToString("yyyy-MM-dd") : "";
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-group");
        builder.AddMarkupContent(2, "<label>Start Date</label>");
        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "type", "date");
        builder.AddAttribute(5, "class", "form-control start-date");
        // min only limits the browser's picker to today or later, as set by the client's clock.
        builder.AddAttribute(6, "min", DateTime.Today.ToString("yyyy-MM-dd"));
        builder.AddAttribute(7, "value", value);
        builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, Changed));
        builder.CloseElement();
        builder.CloseElement();
    }

    private async Task Changed(ChangeEventArgs e)
    {
        // A cleared or unparsable input value is ignored, so this handler never blanks the stored
        // date.
        if (!DateTime.TryParseExact(e.Value?.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) return;
        // The cart update is awaited before OnStartDateChange is raised, so the parent's handler
        // runs after UpdateStartDate has completed.
        await _appState.CartState.UpdateStartDate(date.ToString("yyyyMMdd"));
        await OnStartDateChange.InvokeAsync();
    }

    public void Dispose() => _appState.CartState.OnCartStateChanged -= StateHasChanged;
}
