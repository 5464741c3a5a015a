/*
 * Fetches the saved shipping accounts on init and renders one clickable row per account plus a
 * Cancel button. The user's choice, or a cancel, goes back through the cascaded Blazored modal
 * instance. Deleting calls the API and then reloads the whole list from the server, so the rows
 * show what the server returns after each deletion.
 */
using System.Net.Http.Json;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TeltaZa.Shared.Models.Addresses;
using TeltaZa.Shared.Models.General;

namespace TeltaZa.Client.Shared.Cart;

/// <summary>
/// The account's library of third-party shipping accounts, in a modal: clicking one closes the
/// modal with that ShipAcct, the trash icon deletes it from the library.
/// </summary>
public class ShipAcctComponent : ComponentBase
{
    [Inject] private HttpClient _httpClient { get; set; } = null!;
    [CascadingParameter] public BlazoredModalInstance? blazoredModal { get; set; }

    private List<ShipAcct> accounts = new();

    protected override async Task OnInitializedAsync() => await Load();

    private async Task Load()
    {
        var response = await _httpClient.GetFromJsonAsync<ApiResponseResult<List<ShipAcct>>>("/api/ShipAccount");
        // A failure flag, a null response or a null Result all give an empty list, which renders
        // the "No saved shipping accounts" message.
        accounts = response?.Success == true && response.Result is not null ? response.Result : new();
    }

    private async Task Delete(ShipAcct account)
    {
        // The DELETE response status isn't checked. The Load that follows shows whether the
        // account is still there.
        await _httpClient.DeleteAsync($"/api/ShipAccount/{account.ShipAcctId}");
        await Load();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h4>Shipping Account Library</h4>");
        if (accounts.Count == 0)
        {
            builder.AddMarkupContent(1, "<p>No saved shipping accounts.</p>");
        }
        foreach (var account in accounts)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "bg-light border row m-2 p-2 ship-account");
            builder.AddAttribute(4, "role", "button");
            // In a C# foreach each iteration has its own variable, so every row's lambda closes
            // the modal with its own account. blazoredModal is used with the null-forgiving
            // operator, so the component only works when shown inside a Blazored modal.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => blazoredModal!.CloseAsync(ModalResult.Ok(account))));
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col");
            builder.AddContent(8, $"{account.Shipper} {account.AccountNumber} {account.Zip} {account.Country}");
            builder.CloseElement();
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "col-auto bi bi-trash text-danger");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Delete(account)));
            // Keeps the trash click from bubbling to the row div, whose own onclick would
            // otherwise also close the modal with this account.
            builder.AddEventStopPropagationAttribute(12, "onclick", true);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.OpenElement(13, "button");
        builder.AddAttribute(14, "class", "btn-cb-secondary");
        // Cancelling gives the opener a cancelled result rather than an OK with a ShipAcct.
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => blazoredModal!.CancelAsync()));
        builder.AddContent(16, "Cancel");
        builder.CloseElement();
    }
}
