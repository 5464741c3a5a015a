/*
 * Renders a titled, horizontally scrolling strip of linked images whose items are split into
 * groups of two or four, depending on the browser width. The width is read at initialization and
 * again after the first render. At that point the component also imports the FilmStrip.js module
 * and subscribes to resizeService.OnResize. Each resize event rereads the width and re-renders, so
 * the grouping follows it. The chevron arrows pass the captured scroller element to the module's
 * ScrollLeft and ScrollRight functions, and disposal releases the module and unsubscribes the
 * resize handler.
 */
using TeltaZa.Client.Code;
using TeltaZa.Shared.Models.DynamicPage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace TeltaZa.Client.Shared.DynamicPage
{
    public class FilmStripComponent : ComponentBase, IAsyncDisposable
    {
        [Inject]
        private BrowserResizeService resizeService { get; set; }

        [Inject]
        private IJSRuntime JS { get; set; }

        private IJSObjectReference module;

        [Parameter]
        public PageItemContainer container { get; set; }

        ElementReference filmScroll;

        /// <summary>
        /// Stays 0 until the first width read, so a render before that uses groups of two.
        /// </summary>
        public int ScreenWidth = 0;

        /// <summary>
        /// Widths up to 767 give groups of 2 and wider screens give 4; with 10 items and a width of
        /// 1024 the strip shows groups of 4, 4 and 2.
        /// </summary>
        int _groupSize
        {
            get
            {
                if( ScreenWidth <= 767 )
                    return 2;
                else
                    return 4;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mt-2 mb-3");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row mb-2");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col");

            builder.OpenElement(6, "h3");
            builder.AddAttribute(7, "class", "float-start");
            builder.AddContent(8, container.Name);
            builder.CloseElement();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "float-end mt-2");

            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "class", "leftArrow");
            builder.OpenElement(13, "i");
            builder.AddAttribute(14, "class", "bi bi-chevron-left");
            // The arrows only forward clicks; the scrolling itself is done by the imported module.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLeftClick));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "rightArrow ms-2");
            builder.OpenElement(18, "i");
            builder.AddAttribute(19, "class", "bi bi-chevron-right");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRightClick));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "filmStripSection");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "filmStripScroller filmStripScroller--with-groups snaps-inline");
            // filmScroll is filled in only once the element has been rendered, so the arrow
            // handlers can use it only after the first render.
            builder.AddElementReferenceCapture(25, value => filmScroll = value);

            // Sequence numbers 26 to 38 repeat on every pass because they identify the source
            // position rather than the item, and the renderer diffs elements by that position.
            foreach( List<PageObject> group in groupedPageObjects(container.Items, _groupSize) )
            {
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "filmScroll-group");

                foreach( PageObject item in group )
                {
                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "filmScroll-element");
                    builder.OpenElement(30, "a");
                    builder.AddAttribute(31, "href", item.Link);
                    builder.OpenElement(32, "img");
                    builder.AddAttribute(33, "class", "img-fluid");
                    builder.AddAttribute(34, "src", item.Image);
                    builder.AddAttribute(35, "alt", item.Title);
                    builder.CloseElement();
                    builder.OpenElement(36, "div");
                    builder.AddAttribute(37, "class", "mt-2 text-center");
                    builder.AddContent(38, item.Headline);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            ScreenWidth = await resizeService.GetInnerWidth();

        }

        /// <summary>
        /// Lazily yields consecutive slices of groupSize items, with the last slice holding the
        /// remainder; an empty list yields no groups, and with a size of 4, x steps through 0, 4
        /// and 8. The only caller passes 2 or 4.
        /// </summary>
        public IEnumerable<List<PageObject>> groupedPageObjects(List<PageObject> items, int groupSize)
        {
            for( int x = 0; x < items.Count; x += groupSize )
            {
                yield return items.Skip(x).Take(groupSize).ToList();
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if( firstRender )
            {
                // This runs only on the first render, so each component instance has one module
                // reference and one resize subscription.
                module = await JS.InvokeAsync<IJSObjectReference>("import", "/js/FilmStrip.js");

                // The value read here takes effect at the next render, such as the one that
                // BrowserResized triggers.
                ScreenWidth = await  resizeService.GetInnerWidth();

                resizeService.OnResize += this.BrowserResized;
            }
        }

        private async Task OnLeftClick()
        {
            // Arrow clicks that arrive before the module import finishes are ignored.
            if( module != null )
                await module.InvokeAsync<Task>("ScrollLeft", filmScroll);
        }

        private async Task OnRightClick()
        {
            if( module != null )
                await module.InvokeAsync<Task>("ScrollRight", filmScroll);
        }

        /// <summary>
        /// StateHasChanged is needed because this is called through a plain C# event rather than a
        /// Blazor event callback; the re-render regroups the items when the width has crossed 767.
        /// </summary>
        private async Task BrowserResized()
        {
            ScreenWidth = await resizeService.GetInnerWidth();
            StateHasChanged();
        }

        async ValueTask IAsyncDisposable.DisposeAsync()
        {
            if( module != null )
                module.DisposeAsync();

            // Without this, the resize service would keep calling back into a removed component.
            resizeService.OnResize -= BrowserResized;
        }
    }
}
