/*
 * Loads the layout containers for a page path from the server, filtered by the current customer
 * account's sales org, group and type. It renders each container by its type, in display order.
 * Loading runs on every parameter set. It also runs whenever the app state reports an account
 * change, through the handler subscribed in OnInitialized and removed in Dispose.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Client.Code;
using TeltaZa.Client.Shared;
using TeltaZa.Client.Shared.DynamicPage;
using TeltaZa.Shared.Models.DynamicPage;
using TeltaZa.Shared.Models.General;

namespace TeltaZa.Client.Pages
{
    /// <summary>
    /// The home page ("/", page path "home") and every content page ("Content/{path}"): the
    /// page's layout containers in display order, as the server lets the current account and user
    /// see them.
    /// </summary>
    [Route("/")]
    [Route("/Content/{PagePath}")]
    public class Home : ComponentBase, IDisposable
    {
        [Inject]
        private HttpClient httpClient { get; set; }

        [Inject]
        private AppState appState { get; set; }

        [Parameter]
        public string? PagePath { get; set; }

        private List<PageItemContainer>? containers;

        private string Path => string.IsNullOrEmpty(PagePath) ? "home" : PagePath;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DocumentTitle>(0);
            // The home page passes a null title; other pages are titled by their path.
            builder.AddAttribute(1, "Title", Path == "home" ? null : Path);
            builder.CloseComponent();

            // Null means a load is in progress; an empty list means the page had no content or the
            // request failed.
            if (containers == null)
            {
                builder.OpenComponent<LoadingSpinner>(2);
                builder.CloseComponent();
                return;
            }
            if (containers.Count == 0)
            {
                builder.AddMarkupContent(3, "<p class=\"text-center\" role=\"alert\">This page has no content.</p>");
                return;
            }

            foreach (var container in containers.OrderBy(x => x.DisplayOrder))
            {
                builder.OpenElement(4, "section");
                // Keying by Id keeps each container's component instance tied to its container
                // across re-renders.
                builder.SetKey(container.Id);
                builder.AddAttribute(5, "class", "page-container");
                // A container type with no case still renders as an empty section.
                switch (container.ContainerType)
                {
                    case PageItemContainerType.HeroCarousel:
                        builder.OpenComponent<HeroCarouselComponent>(6);
                        builder.AddAttribute(7, "container", container);
                        builder.CloseComponent();
                        break;
                    case PageItemContainerType.FilmStrip:
                        builder.OpenComponent<FilmStripComponent>(8);
                        builder.AddAttribute(9, "container", container);
                        builder.CloseComponent();
                        break;
                    case PageItemContainerType.HeroCarouselSplitLeft:
                    case PageItemContainerType.HeroCarouselSplitRight:
                        builder.OpenComponent<HeroCarouselSplitComponent>(10);
                        builder.AddAttribute(11, "container", container);
                        builder.CloseComponent();
                        break;
                    case PageItemContainerType.NodeList:
                        builder.OpenComponent<NodeListComponent>(12);
                        builder.AddAttribute(13, "container", container);
                        // Node lists on this page always render in non-admin mode.
                        builder.AddAttribute(14, "isAdmin", false);
                        builder.CloseComponent();
                        break;
                }
                builder.CloseElement();
            }
        }

        protected override void OnInitialized()
        {
            // Reload re-fetches with the new account's filters. Dispose must detach it, or the
            // shared app state keeps calling into this component after it is gone.
            appState.CustomerAccountState.OnCustomerAccountChangedAsync += Reload;
        }

        protected override async Task OnParametersSetAsync()
        {
            // Clearing first shows the spinner, not the previous path's containers, while a new
            // path loads.
            containers = null;
            await LoadContainers();
        }

        private async Task Reload()
        {
            await LoadContainers();
            // The event comes from app state, not from this component's UI, so Blazor does not
            // re-render on its own; StateHasChanged is needed.
            StateHasChanged();
        }

        private async Task LoadContainers()
        {
            var account = appState.CustomerAccountState.GetCurrentCustomerAccount();
            // Path and sales org are URI-escaped; group and type go into the query string as their
            // ToString() text.
            var response = await httpClient.GetAsync(
                $"api/pages/content?path={Uri.EscapeDataString(Path)}&SalesOrg={Uri.EscapeDataString(account.SalesOrg)}&CustomerGroup={account.CustomerGroup}&CustomerType={account.CustomerType}");
            var result = response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<ApiResponseResult<List<PageItemContainer>>>()
                : null;
            // A failed status or a missing Result both end as an empty list, so the page shows its
            // no-content message rather than the spinner.
            containers = result?.Result ?? new List<PageItemContainer>();
        }

        public void Dispose()
        {
            appState.CustomerAccountState.OnCustomerAccountChangedAsync -= Reload;
        }
    }
}
