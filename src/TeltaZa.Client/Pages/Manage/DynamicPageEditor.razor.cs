/*
 * Loads, edits and reorders the containers of one dynamic page through the /api/PageItemContainer
 * endpoints, keeping the Containers list as a copy of what the server returns. Every change
 * follows the same shape: a modal or browser confirm dialog collects the change, one HTTP request
 * sends it, and LoadPage then refetches the list. Drag-and-drop reordering shares the currentDrag
 * and currentHover fields across the drag handlers. DragStart records the dragged item, DragEnter
 * tracks the hover target, and HandleDrop swaps the display orders of two items and saves both. A
 * non-success status code is raised as an HttpRequestException.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using TeltaZa.Client.Code;
using TeltaZa.Client.Pages.Manage.Shared.DynamicPage;
using TeltaZa.Client.Shared.DynamicPage;
using TeltaZa.Shared.Models.DynamicPage;
using TeltaZa.Shared.Models.General;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace TeltaZa.Client.Pages.Manage
{
    [Route("/manage/pageeditor/{PageId:int}")]
    [Layout(typeof(Shared.AdminLayout))]
    public partial class DynamicPageEditor
    {
        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [CascadingParameter]
        public IModalService Modal { get; set; }

        [Inject]
        private HttpClient httpClient { get; set; }

        [Parameter]
        public int PageId { get; set; } = 1;

        private List<PageItemContainer> Containers { get; set; }

        /// <summary>
        /// This runs each time the route parameter is set, so moving to another PageId refetches
        /// that page's containers.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await LoadPage();
        }

        private async Task AddContainer()
        {
            var newContainer = new PageItemContainer();
            var options = new ModalOptions { Size = ModalSize.Custom, SizeCustomClass = "modal-eighty-eight" };
            var parameters = new ModalParameters().Add("pageItemContainer", newContainer);
            // The modal edits newContainer in place, and that same instance is posted, not
            // result.Data.
            var result = await Modal.Show<PageItemContainerComponent>("Add New Layout Component", parameters, options).Result;

            if (!result.Cancelled)
            {
                var postResult = await httpClient.PostAsJsonAsync($"/api/PageItemContainer?pageId={PageId}", newContainer);
                // The reload comes before the status check, so the list matches the server even
                // when the post failed and the exception is then thrown.
                await LoadPage();
                if (!postResult.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"Error status code received when adding container: {postResult.StatusCode}");
                }
            }
        }

        private async Task EditContainer(int id)
        {
            var container = Containers.FirstOrDefault(x => x.Id == id);
            if (container == null) return;

            var options = new ModalOptions { Size = ModalSize.Custom, SizeCustomClass = "modal-eighty-eight", HideCloseButton = true, DisableBackgroundCancel = true };
            // A clone is passed so that cancelling leaves the listed item untouched. The close
            // button and background click are disabled, so the modal can only close through the
            // component itself.
            var parameters = new ModalParameters().Add("pageItemContainer", container.Clone());
            var result = await Modal.Show<PageItemContainerComponent>("Edit Container", parameters, options).Result;

            if (!result.Cancelled && result.Data is PageItemContainer data)
            {
                // Replace the container in the containers list
                var index = Containers.IndexOf(container);
                // Swapping in the edited copy shows the change at once, before the save; LoadPage
                // then replaces the whole list with server data.
                Containers[index] = data;
                StateHasChanged();

                var postResult = await httpClient.PostAsJsonAsync($"/api/PageItemContainer?pageId={PageId}", data);
                await LoadPage();
                if (!postResult.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"Error status code received when saving container: {postResult.StatusCode}");
                }
            }
        }

        private async Task DeleteContainer(int id)
        {
            bool confirm = await JsRuntime.InvokeAsync<bool>("confirm", "Are you sure?");
            if (confirm)
            {
                // The delete status is not checked, and the reload below runs whether or not the
                // user confirmed.
                var postResult = await httpClient.DeleteAsync($"/api/PageItemContainer/{id}");
            }

            await LoadPage();
        }

        private async Task LoadPage()
        {
            var result = await httpClient.GetAsync($"/api/PageItemContainer/{PageId}");
            if (!result.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"Error status code received when retrieving containers: {result.StatusCode}");
            }
            var responseResult = await result.Content.ReadFromJsonAsync<ApiResponseResult<List<PageItemContainer>>>();
            // A null body or a null Result falls back to an empty list, so Containers is never
            // left null after a successful call.
            Containers = responseResult?.Result ?? new List<PageItemContainer>();
        }
        /// <summary>
        /// Unlike the add and edit paths, this throws without reloading; HandleDrop relies on this
        /// method for the saves.
        /// </summary>
        private async Task SaveContainer(PageItemContainer pageItemContainer)
        {
            var result = await httpClient.PostAsJsonAsync($"/api/PageItemContainer?pageId={PageId}", pageItemContainer);
            if (!result.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"Error status code received when saving container: {result.StatusCode}");
            }
        }


        /// <summary>
        /// These fields hold the drag state between the separate drag events of one gesture.
        /// </summary>
        private PageItemContainer currentDrag;
        private PageItemContainer currentHover;

        public void DragStart(DragEventArgs e, PageItemContainer container)
        {
            currentDrag = container;
            currentHover = null;
        }

        public void DragEnd(DragEventArgs e)
        {
            currentDrag = null;
            currentHover = null;
        }

        public void DragEnter(DragEventArgs e, PageItemContainer container)
        {
            // Entering without an active drag, or entering the dragged item itself, clears the
            // hover target.
            if (currentDrag == null || container.Id == currentDrag.Id)
            {
                currentHover = null;
                return;
            }

            currentHover = container;
        }

        public async Task HandleDrop(DragEventArgs e, PageItemContainer drop)
        {
            // The dragged item is kept in a local and the fields are cleared before any await, so
            // a new drag starts from clean state.
            var drag = currentDrag;

            currentDrag = null;
            currentHover = null;

            if (drag != null && drop != null && drag.Id != drop.Id)
            {
                e.DataTransfer.DropEffect = "move";

                // This swaps the two orders. For example, if drag has order 3 and drop has order
                // 1, drag becomes 1 and drop becomes 3, and the list is re-sorted to match.
                var tempo = drag.DisplayOrder;
                drag.DisplayOrder = drop.DisplayOrder;
                drop.DisplayOrder = tempo;

                Containers = Containers.OrderBy(c => c.DisplayOrder).ToList();

                StateHasChanged();

                // Both saves run at once. If either fails, WhenAll throws and the reload below is
                // skipped, leaving the locally swapped orders shown.
                await Task.WhenAll(new PageItemContainer[] { drag, drop }.Select(SaveContainer));
                await LoadPage();
            }
        }
    }
}
