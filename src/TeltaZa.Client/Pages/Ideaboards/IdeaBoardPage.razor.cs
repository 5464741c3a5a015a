/*
 * Shows one idea board by id. It loads the board and its items whenever the id parameter is set,
 * deletes an item and re-reads the list, and opens a share modal. A confirmed share is tracked in
 * analytics and announced by a toast.
 */
using System.Net.Http.Json;
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using TeltaZa.Client.Code;
using TeltaZa.Shared.Models.IdeaBoard;

namespace TeltaZa.Client.Pages.Ideaboards
{
    /// <summary>
    /// One idea board (the board list navigates here): its title and items, removing an item, and
    /// sharing the board by mail.
    /// </summary>
    public partial class IdeaBoardPage
    {
        [Parameter] public int id { get; set; }
        [CascadingParameter] public IModalService Modal { get; set; }
        [Inject] private HttpClient httpClient { get; set; }
        [Inject] private IToastService toastService { get; set; }
        [Inject] private Analytics analytics { get; set; }

        private IdeaBoard board;
        private List<IdeaBoardItem> items = new();
        private bool notFound;

        protected override async Task OnParametersSetAsync()
        {
            // Board is cleared first so markup for a previous id is not shown while the new one
            // loads.
            board = null;
            var response = await httpClient.GetAsync($"/apis/ideaboard/board/{id}");
            // Any non-success status of the board request counts as not found, and the items are
            // then not requested.
            notFound = !response.IsSuccessStatusCode;
            if (notFound)
                return;
            items = await httpClient.GetFromJsonAsync<List<IdeaBoardItem>>($"/apis/ideaboard/items/{id}") ?? new();
            board = await response.Content.ReadFromJsonAsync<IdeaBoard>();
        }

        private async Task Remove(int itemId)
        {
            await httpClient.DeleteAsync($"/apis/ideaboard/items/{itemId}");
            // Items are re-read from the server after the delete rather than removed from the
            // local list.
            items = await httpClient.GetFromJsonAsync<List<IdeaBoardItem>>($"/apis/ideaboard/items/{id}") ?? new();
        }

        private async Task Share()
        {
            var parameters = new ModalParameters().Add(nameof(ShareBoardComponent.boardId), id.ToString());
            var result = await Modal.Show<ShareBoardComponent>("Share Idea Board", parameters, new ModalOptions()).Result;
            if (!result.Cancelled)
            {
                analytics.TrackIdeaBoardShare(board.BoardTitle);
                // result.Data is whatever the share modal closed with; it is shown in the toast
                // after "sent to".
                toastService.ShowSuccess($"Idea board sent to {result.Data}.");
            }
        }

        /// <summary>
        /// A null or empty image name falls back to the placeholder image. Any other name goes into
        /// the image server URL as a 250 by 250 JPEG.
        /// </summary>
        private static string ImageUrl(string image) => string.IsNullOrEmpty(image)
            ? "/images/coming_soon.png"
            : $"https://s7d4.scene7.com/is/image/TorteNia/{image}?wid=250&hei=250&fmt=jpeg";
    }
}
