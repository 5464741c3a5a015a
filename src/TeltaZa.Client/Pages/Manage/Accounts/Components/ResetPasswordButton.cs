/*
 * Renders a button that posts to account/{AccountID}/ResetPassword through the injected HttpClient
 * and shows a short outcome text beside it. Resetting disables the button and swaps its label
 * while the request runs. Outcome stays null until the first attempt, so the message element
 * appears only after one.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;
using TeltaZa.Shared.Models.Account;

namespace TeltaZa.Client.Pages.Manage.Accounts.Components
{
    /// <summary>
    /// Starts a password reset for the account: the server sets a reset token and mails it to the
    /// account's email. Shows whether the mail went out.
    /// </summary>
    public class ResetPasswordButton : ComponentBase
    {
        [Parameter]
        public int AccountID { get; set; }

        [Inject]
        private HttpClient httpClient { get; set; } = null!;

        private bool Resetting;
        private string? Outcome;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            // The button sits in clickable table rows; its click must not open the row's link.
            __builder.AddEventStopPropagationAttribute(1, "onclick", true);
            __builder.OpenElement(2, "button");
            __builder.AddAttribute(3, "type", "button");
            __builder.AddAttribute(4, "class", "btn btn-sm btn-outline-secondary");
            // Blazor re-renders when the async click handler first yields, so the button is
            // already disabled while the request is pending and a second click cannot start a
            // parallel reset.
            __builder.AddAttribute(5, "disabled", Resetting);
            __builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetAsync));
            __builder.AddContent(7, Resetting ? "Sending..." : "Reset Password");
            __builder.CloseElement();
            if (Outcome != null)
            {
                __builder.OpenElement(8, "small");
                __builder.AddAttribute(9, "class", "ms-2 reset-outcome");
                __builder.AddContent(10, Outcome);
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }

        private async Task ResetAsync()
        {
            Resetting = true;
            try
            {
                var response = await httpClient.PostAsync($"account/{AccountID}/ResetPassword", null);
                var result = response.IsSuccessStatusCode ? await response.Content.ReadFromJsonAsync<SetPasswordResetResult>() : null;
                // Success needs a 2xx status and a body with both TokenSet and EmailSent true. A
                // failed status, a null body or either flag false all give the failure text.
                Outcome = result?.TokenSet == true && result.EmailSent ? "Reset email sent" : "Password reset failed";
            }
            catch (Exception)
            {
                // Network errors and unreadable JSON end up here, so every attempt finishes with
                // an outcome shown instead of an unhandled exception.
                Outcome = "Password reset failed";
            }
            finally
            {
                // Cleared in finally so the button is enabled again even when the request threw.
                Resetting = false;
            }
        }
    }
}
