/*
 * Renders a carousel in which each slide pairs an image with a headline, body text and an optional
 * button inside a single link, followed by one indicator button per slide. OrderCss is chosen at
 * initialization from the container type and added to each slide body's class to set the image
 * side. The rotation timer also starts at initialization, with no initial delay. The JS module is
 * the same HeroCarouselComponent.razor.js script used by the full-width carousel; it is imported
 * only after the first render and then scrolls to slide 0. Ticks advance currentScrollIndex and
 * mark the matching indicator unless the pointer is over the scroller.
 */
using TeltaZa.Shared.Models.DynamicPage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace TeltaZa.Client.Shared.DynamicPage
{
    public class HeroCarouselSplitComponent : ComponentBase, IAsyncDisposable
    {
        [Inject]
        private IJSRuntime JS { get; set; }

        IJSObjectReference? module;

        [Parameter]
        public PageItemContainer container { get; set; }

        /// <summary>
        /// Holds either an empty string or "reverse", and it is appended to every slide body's
        /// class.
        /// </summary>
        public string OrderCss = string.Empty;

        /// <summary>
        /// Captured during rendering, so it is usable only from the first OnAfterRenderAsync
        /// onward.
        /// </summary>
        ElementReference heroScroll;

        private bool scrollPaused = false;

        private Timer scrollTimer;

        private int currentScrollIndex = 0;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "heroScrollSection mb-5");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "heroScroller snaps-inline");
            builder.AddAttribute(4, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, StopScroll));
            builder.AddAttribute(5, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, StartScroll));
            builder.AddElementReferenceCapture(6, value => heroScroll = value);

            foreach( PageObject item in container.Items )
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "heroScroll-element");

                builder.OpenElement(9, "a");
                builder.AddAttribute(10, "href", item.Link);

                builder.OpenElement(11, "div");
                // When OrderCss is empty this leaves a trailing space, which does not change the
                // class list.
                builder.AddAttribute(12, "class", "heroScroll-element-body " + OrderCss);

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "heroScroll-element-img");
                builder.OpenElement(15, "img");
                builder.AddAttribute(16, "class", "mx-auto img-fluid");
                builder.AddAttribute(17, "src", item.Image);
                builder.AddAttribute(18, "alt", item.Title);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "heroScroll-element-info");

                builder.OpenElement(21, "h3");
                builder.AddContent(22, item.Headline);
                builder.CloseElement();

                builder.OpenElement(23, "p");
                builder.AddAttribute(24, "class", "text-center");
                builder.AddContent(25, item.Body);
                builder.CloseElement();

                // This button has no click handler of its own; it sits inside the slide's anchor.
                if( !string.IsNullOrEmpty(item.ButtonTitle) )
                {
                    builder.OpenElement(26, "button");
                    builder.AddAttribute(27, "class", "btn btn-light");
                    builder.AddContent(28, item.ButtonTitle);
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "indicators");

            for( int i = 0; i < container.Items.Count; i++ )
            {
                // Copies the loop counter so each indicator's lambda passes its own index rather
                // than the final value of i.
                int iIndex = i;

                builder.OpenElement(31, "button");
                builder.AddAttribute(32, "id", "inid-" + iIndex.ToString());
                builder.AddAttribute(33, "class", "indicator ms-2");
                builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => IndicatorClick(e, iIndex)));
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs before the first render, so OrderCss is set by the time BuildRenderTree first reads
        /// it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Any container type other than HeroCarouselSplitLeft gets the reversed order.
            OrderCss = container.ContainerType == PageItemContainerType.HeroCarouselSplitLeft ? "" : "reverse";

            // A due time of 0 fires the first tick at once, before the module exists. Until the
            // import finishes, a tick with two or more items only advances currentScrollIndex.
            scrollTimer = new Timer(Rotate, null, 0, 5000);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if( firstRender )
            {
                // Starts the view at slide 0 once the shared module script is loaded.
                module = await JS.InvokeAsync<IJSObjectReference>("import", $"./Shared/DynamicPage/HeroCarouselComponent.razor.js");

                if( module != null )
                    await module.InvokeAsync<Task>("ScrollTo", heroScroll, 0);
            }
        }

        public async Task StartScroll()
        {
            scrollPaused = false;
        }

        public async Task StopScroll()
        {
            scrollPaused = true;
        }

        /// <summary>
        /// With 4 items, index 3 steps to (3 + 1) % 4 = 0. With fewer than two items the index is
        /// left alone, which also keeps the modulo off zero.
        /// </summary>
        public async void Rotate(object state)
        {
            if( !this.scrollPaused )
            {
                if( container.Items.Count > 1 )
                    currentScrollIndex = (currentScrollIndex + 1) % container.Items.Count;

                // The local copy keeps the null check and the call on one reference; the catches
                // absorb a tick that meets a disposed module or a lost JS connection.
                IJSObjectReference? current = module;
                if( current != null )
                {
                    try
                    {
                        await current.InvokeAsync<Task>("SetIndicatorActive", heroScroll, currentScrollIndex);
                    }
                    catch( ObjectDisposedException )
                    {
                    }
                    catch( JSDisconnectedException )
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Ignored until the module is imported, so the index and the scroll position change
        /// together.
        /// </summary>
        private async void IndicatorClick(MouseEventArgs e, int indNumber)
        {
            if( module != null )
            {
                currentScrollIndex = indNumber;

                await module.InvokeAsync<Task>("ScrollTo", heroScroll, indNumber);
            }
        }

        async ValueTask IAsyncDisposable.DisposeAsync()
        {
            // Stops further ticks; one already running ignores the disposed module.
            scrollTimer?.Dispose();

            IJSObjectReference? current = module;
            // Clearing the field before the await means a tick arriving during disposal finds null
            // and skips the call.
            module = null;
            if( current != null )
                await current.DisposeAsync();
        }
    }

}
