/*
 * Code-behind that, on init, loads up to 1000 of the UserAccount's boards sorted by LastAddedTo
 * and preselects the first. Add either uses the selected board or first creates one from
 * newBoardName, then posts the item. On success it shows a toast and raises OnClose(true); on
 * failure it shows an error toast and does not raise OnClose.
 */
using System.Net.Http.Json;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using TeltaZa.Shared.Models.IdeaBoard;

namespace TeltaZa.Client.Shared.Products
{
    /// <summary>
    /// Adds one product (style, colour, logo) to one of the account's idea boards, or to a new
    /// board named here. OnClose tells the opener whether the product was added.
    /// </summary>
    public partial class AddToIdeaBoardComponent
    {
        [Inject] private HttpClient httpClient { get; set; }
        [Inject] private IToastService toastService { get; set; }

        /// <summary>The extranet account id whose boards are offered.</summary>
        [Parameter] public int UserAccount { get; set; }
        [Parameter] public string Style { get; set; } = string.Empty;
        [Parameter] public string ColorCode { get; set; } = string.Empty;
        [Parameter] public string Logo { get; set; } = string.Empty;
        [Parameter] public EventCallback<bool> OnClose { get; set; }

        private List<IdeaBoard> boards;
        private int boardId;
        private string newBoardName = string.Empty;
        private bool saving;

        protected override async Task OnInitializedAsync()
        {
            boards = await httpClient.GetFromJsonAsync<List<IdeaBoard>>($"/apis/ideaboard/boards/{UserAccount}/false?PageNumber=1&PageSize=1000&Sort=LastAddedTo") ?? new();
            // With no boards, boardId is 0, which Add treats as "create a new board".
            boardId = boards.FirstOrDefault()?.BoardId ?? 0;
        }

        private async Task Add()
        {
            // A name is required only when no existing board is selected.
            if (boardId == 0 && string.IsNullOrWhiteSpace(newBoardName))
            {
                toastService.ShowError("Please enter a board name.");
                return;
            }
            saving = true;
            var id = boardId;
            if (id == 0)
            {
                var created = await httpClient.PostAsJsonAsync("/apis/ideaboard/board", new IdeaBoard
                {
                    BoardTitle = newBoardName.Trim(),
                    CreatedBy = UserAccount,
                    CreateDate = DateTime.Now,
                    UpdateDate = DateTime.Now
                });
                // The create response body is parsed as the new board id. A non-numeric body
                // leaves id at 0, so the item post is skipped and the error toast shows.
                _ = int.TryParse(await created.Content.ReadAsStringAsync(), out id);
            }
            // && short-circuits, so the item is posted only when id > 0. A null Logo is sent as an
            // empty string.
            var added = id > 0 && (await httpClient.PostAsJsonAsync("/apis/ideaboard/items", new IdeaBoardItem
            {
                BoardId = id,
                Style = Style,
                ColorCode = ColorCode,
                Logo = Logo ?? string.Empty
            })).IsSuccessStatusCode;
            saving = false;
            if (!added)
            {
                toastService.ShowError("The product could not be added to the idea board.");
                return;
            }
            toastService.ShowSuccess("Added to your idea board.");
            await Close(true);
        }

        /// <summary>
        /// The bool tells the opener whether the product was added.
        /// </summary>
        private Task Close(bool added) => OnClose.InvokeAsync(added);
    }
}
