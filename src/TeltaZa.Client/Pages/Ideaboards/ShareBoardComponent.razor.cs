/*
 * Collects a sender name, sender email, recipient email and message in a modal dialog, and PUTs
 * them as JSON to the share endpoint for the board named by boardId. The Enter key handler and
 * SendBoard share one path: SendBoard checks that the three address fields are non-empty and shows
 * an error toast if not. It closes the modal only when the server returns a success status. Cancel
 * dismisses the modal without a result.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;

namespace TeltaZa.Client.Pages.Ideaboards
{
    public partial class ShareBoardComponent
    {
        [CascadingParameter] public BlazoredModalInstance blazoredModal { get; set; }

        [CascadingParameter] public IModalService Modal { get; set; }

        [Parameter, EditorRequired]
        public string boardId { get; set; }

        [Inject]
        private HttpClient httpClient { get; set; }

        [Inject]
        private IToastService toastService { get; set; }

        private BoardMail boardMail = new BoardMail();

        /// <summary>
        /// Reset at the start of every send attempt and set only when a required field is empty.
        /// </summary>
        private bool hasErrors = false;

        private class BoardMail
        {
            public int boardId { get; set; }
            public string fromName { get; set; } = string.Empty;
            public string fromEmail { get; set; } = string.Empty;
            public string toEmail { get; set; } = string.Empty;
            public string emailMsg { get; set; } = string.Empty;
        }

        public async Task Enter(KeyboardEventArgs e)
        {
            // Matches both the main and keypad Enter keys by physical key code; any other key does
            // nothing.
            if (e.Code == "Enter" || e.Code == "NumpadEnter")
            {
                await SendBoard();
            }
        }

        private async Task SendBoard()
        {
            hasErrors = false;
            // boardId arrives as a string; int.Parse throws on non-numeric text, and this runs
            // before the field checks.
            boardMail.boardId = int.Parse(boardId);
            // Only emptiness is checked, and emailMsg is not required.
            if (string.IsNullOrEmpty(boardMail.fromName) || string.IsNullOrEmpty(boardMail.fromEmail) || string.IsNullOrEmpty(boardMail.toEmail))
            {
                hasErrors = true;
                toastService.ShowError("Please correct the errors and try again.");
            }
            else
            {
                var response = await httpClient.PutAsJsonAsync<BoardMail>("/apis/ideaboard/shareBoard", boardMail);
                // On failure the dialog stays open with the typed fields intact, so the user can
                // send again.
                if (!response.IsSuccessStatusCode)
                {
                    toastService.ShowError("The board could not be shared. Please try again.");
                    return;
                }
                // Close after the PUT succeeds, passing the recipient string back to the opener as
                // the dialog result.
                await blazoredModal.CloseAsync(ModalResult.Ok(boardMail.toEmail ?? ""));
            }
        }
        private async Task Cancel()
        {
            await blazoredModal.CancelAsync();
        }
    }
}
