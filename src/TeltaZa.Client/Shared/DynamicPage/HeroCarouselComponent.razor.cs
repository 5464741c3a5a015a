/*
 * Renders an image carousel in which each slide links to its item and carries an overlay with a
 * headline, body text and an optional button, followed by one indicator button per slide. After
 * the first render it imports the HeroCarouselComponent.razor.js module, scrolls to slide 0 and
 * starts a timer. Every five seconds the timer advances currentScrollIndex and asks the module to
 * mark that indicator active. Hovering over the scroller sets scrollPaused so that ticks change
 * nothing, and clicking an indicator jumps to that slide. Disposal stops the timer and clears
 * module before releasing it.
 */
using TeltaZa.Shared.Models.DynamicPage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace TeltaZa.Client.Shared.DynamicPage
{
    public class HeroCarouselComponent : ComponentBase, IAsyncDisposable
    {
        [Inject]
        private NavigationManager Navigator { get; set; }

        [Inject]
        private IJSRuntime JS { get; set; }

        private IJSObjectReference? module;

        [Parameter]
        public PageItemContainer container { get; set; }

        ElementReference heroScroll;

        /// <summary>
        /// Only Rotate reads this flag; the timer keeps firing while the carousel is paused.
        /// </summary>
        private bool scrollPaused = false;

        /// <summary>
        /// Created on the first render, so it is still null if the component is disposed before
        /// then; DisposeAsync checks for that.
        /// </summary>
        private Timer scrollTimer;

        /// <summary>
        /// Shared by Rotate and IndicatorClick, so a manual jump sets where the next automatic step
        /// starts.
        /// </summary>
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
                builder.OpenElement(11, "img");
                builder.AddAttribute(12, "class", "mx-auto w-100 h-100 img-fluid");
                builder.AddAttribute(13, "src", item.Image);
                builder.AddAttribute(14, "alt", item.Title);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "overlay");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "row");

                builder.OpenElement(19, "h3");
                builder.AddAttribute(20, "class", "col-12 text-sm-start text-center");
                builder.AddContent(21, item.Headline);
                builder.CloseElement();

                builder.OpenElement(22, "p");
                builder.AddAttribute(23, "class", "col-xxl-10 col-9 d-sm-block d-none");
                builder.AddContent(24, item.Body);
                builder.CloseElement();

                if( !string.IsNullOrEmpty(item.ButtonTitle) )
                {
                    builder.OpenElement(25, "div");
                    builder.AddAttribute(26, "class", "col-xxl-2 col-sm-3 col-12 d-flex justify-content-center");
                    builder.OpenElement(27, "button");
                    builder.AddAttribute(28, "class", "btn btn-light");
                    // Navigates to the same link as the slide's anchor; item is a fresh variable
                    // on each foreach pass, so each button keeps its own link.
                    builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigator.NavigateTo(item.Link)));
                    builder.AddContent(30, item.ButtonTitle);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "indicators d-sm-block d-none");

            for( int i = 0; i < container.Items.Count; i++ )
            {
                // Copies the loop counter because the lambda would otherwise capture the single
                // shared i, and every button would pass Items.Count.
                int iIndex = i;

                builder.OpenElement(33, "button");
                // The ids inid-0, inid-1 and so on number the indicators in slide order.
                builder.AddAttribute(34, "id", "inid-" + iIndex.ToString());
                builder.AddAttribute(35, "class", "indicator ms-2");
                builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => IndicatorClick(e, iIndex)));
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if( firstRender )
            {
                // Once the module is loaded, the first ScrollTo lines the scroller up with index
                // 0, which matches the starting value of currentScrollIndex.
                module = await JS.InvokeAsync<IJSObjectReference>("import", $"./Shared/DynamicPage/HeroCarouselComponent.razor.js");

                if( module != null )
                    await module.InvokeAsync<Task>("ScrollTo", heroScroll, 0);

                // The first tick comes after 5000 ms, then one every 5000 ms.
                scrollTimer = new Timer(Rotate, null, 5000, 5000);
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
        /// Declared async void to match the timer callback signature. With 3 items and index 2, the
        /// next index is (2 + 1) % 3 = 0, which wraps to the first slide. With one or zero items
        /// the index is left unchanged, which also keeps the modulo from running on zero.
        /// </summary>
        public async void Rotate(object state)
        {
            if( !this.scrollPaused )
            {
                if( container.Items.Count > 1 )
                    currentScrollIndex = (currentScrollIndex + 1) % container.Items.Count;

                // Reading module into a local means the null check and the call use the same
                // reference even if DisposeAsync clears the field in between. The catches absorb a
                // call that meets a disposed module or a lost JS connection.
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
        /// Does nothing before the module is imported, so currentScrollIndex changes only when the
        /// scroll can follow it.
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
            // Clearing the field before awaiting disposal lets a tick that arrives during the
            // await see null.
            module = null;
            if( current != null )
                await current.DisposeAsync();
        }
    }
}
