using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

using TeltaZa.Shared.Models.Logos;
using TeltaZa.Shared.Models.Products;

namespace TeltaZa.Client.Pages.LogoDrop.Canvas
{
    /// <summary>
    /// The logo drop's preview: the blank garment's image with the logo drawn on its chest at the
    /// chosen scale (100 % = a third of the garment's width). It redraws when any input changes.
    /// </summary>
    public partial class CanvasComponent : IAsyncDisposable
    {
        [Inject]
        private IJSRuntime JSRuntime { get; set; } = default!;

        [Parameter]
        public StoredLogo? LogoForRender { get; set; }

        [Parameter]
        public string? LogoImageBase64 { get; set; }

        [Parameter]
        public ProductSearchResult? MaterialColorForRender { get; set; }

        [Parameter]
        public decimal LogoScalePercentage { get; set; } = 100;

        private ElementReference canvasElement;
        private IJSObjectReference? _canvasModule;
        private (string?, string?, decimal)? _drawn;

        private string? GarmentImageUrl => string.IsNullOrEmpty(MaterialColorForRender?.MannImage) ? null
            : "https://s7d4.scene7.com/is/image/TorteNia/" + MaterialColorForRender.MannImage + "?layer=comp&wid=600&hei=600&fmt=jpeg&qlt=100,0";

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
                _canvasModule = await JSRuntime.InvokeAsync<IJSObjectReference>("import", "./Pages/LogoDrop/Canvas/CanvasComponent.razor.js");
            var logo = LogoForRender is null ? null : LogoImageBase64;
            var toDraw = (GarmentImageUrl, logo, LogoScalePercentage);
            if (_canvasModule is null || _drawn == toDraw)
                return;
            _drawn = toDraw;
            await _canvasModule.InvokeVoidAsync("draw", canvasElement, GarmentImageUrl, logo, LogoScalePercentage);
        }

        /// <summary>Empties the canvas; the next change of an input draws again.</summary>
        public void ClearForm()
        {
            _drawn = null;
            _ = _canvasModule?.InvokeVoidAsync("clear", canvasElement).AsTask();
        }

        async ValueTask IAsyncDisposable.DisposeAsync()
        {
            if (_canvasModule is not null)
                await _canvasModule.DisposeAsync();
        }
    }
}
