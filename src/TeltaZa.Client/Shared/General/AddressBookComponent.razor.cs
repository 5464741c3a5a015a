/*
 * Renders the signed-in account's saved addresses inside a Blazored modal and lets the user pick,
 * delete, edit or add one. The list is fetched from /api/AccountAddresses when the component
 * initializes. Every delete or save is followed by a full reload, so bookAddresses is only ever
 * replaced and never changed in place. Clicking a row closes the hosting modal and hands that
 * address back as an Ok result. The pencil icon and the Add Address button both open
 * EditAddressModalComponent; a confirmed result from it is posted back and the list is reloaded.
 */
using BlazorContextMenu;
using Blazored.Modal;
using Blazored.Modal.Services;
using TeltaZa.Client.Code;
using TeltaZa.Client.Shared.Ordering;
using TeltaZa.Shared.Models.Addresses;
using TeltaZa.Shared.Models.General;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Immutable;
using System.Net.Http.Json;

namespace TeltaZa.Client.Shared.General
{
    public class AddressBookComponent : ComponentBase
    {
        /// <summary>
        /// Sequence numbers 5–25 repeat for every address. No key is set, so Blazor's diff matches
        /// rows by position: deleting the first of three addresses updates rows one and two and
        /// drops the third.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h3");
            builder.AddContent(1, "Address Book ");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "badge rounded-pill text-bg-light");
            builder.AddContent(4, bookAddresses.Count);
            builder.CloseElement();
            builder.CloseElement();

            foreach (var addy in bookAddresses)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "bg-light border row m-2");
                // Selecting a row goes through SubmitChanges, which needs blazoredModal. The trash
                // and pencil icons stop click propagation below, so their clicks never also select
                // the row.
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SubmitChanges(addy)));

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "col-10");
                builder.OpenComponent<AddressDisplayComponent>(10);
                builder.AddAttribute(11, "Addy", addy);
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(12, "\n        ");
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "col-1 align-items-center d-flex");
                builder.OpenElement(15, "h1");
                builder.AddAttribute(16, "class", "bi bi-trash text-danger");
                builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveAddressFromBook(addy.AddressId)));
                // Without this, deleting an address would also bubble up to the row and close the
                // modal with the address just removed.
                builder.AddEventStopPropagationAttribute(18, "onclick", true);
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(19, "\n        ");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col-1 align-items-center d-flex");
                builder.OpenElement(22, "h3");
                builder.AddAttribute(23, "class", "bi bi-pencil-fill text-warning");
                // Passes the existing address so the edit modal starts from its current values.
                // The button below reuses the same path with an empty Address.
                builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddAddress(addy)));
                builder.AddEventStopPropagationAttribute(25, "onclick", true);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-auto");
            builder.OpenElement(28, "button");
            builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddAddress(new Address())));
            builder.AddAttribute(30, "class", "btn-sm btn-cb-secondary ms-auto");
            builder.AddContent(31, "Add Address");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Modal opens the edit dialog. blazoredModal is the modal this component is hosted in;
        /// SubmitChanges and Cancel dereference it unchecked, so row selection only works when
        /// rendered as modal content.
        /// </summary>
        [CascadingParameter] public IModalService? Modal { get; set; }
        [CascadingParameter] public BlazoredModalInstance? blazoredModal { get; set; }


        protected override async Task OnInitializedAsync()
        {
            await LoadAddressBook();
        }
        /// <summary>
        /// The list is replaced only when the response is non-null, reports Success and carries a
        /// non-null Result. Otherwise the previous list stays, which on the first load is the empty
        /// initial list. GetFromJsonAsync throws on a non-success HTTP status, and that exception
        /// propagates to the caller.
        /// </summary>
        private async Task LoadAddressBook()
        {
            var queryResult = await httpClient!.GetFromJsonAsync<ApiResponseResult<List<Address>>?>($"/api/AccountAddresses");
            if (queryResult != null && queryResult.Success && queryResult.Result != null)
            {
                bookAddresses = queryResult.Result;
            }
        }
        /// <summary>
        /// The delete response is not inspected; the list is reloaded either way. If the server
        /// kept the address, it reappears after the refresh.
        /// </summary>
        private async Task RemoveAddressFromBook(decimal addressId)
        {
            await httpClient!.DeleteAsync($"/api/AccountAddresses/{addressId}");
            await LoadAddressBook();
        }
        /// <summary>
        /// Awaits the modal's Result until the dialog closes. A cancelled result does nothing. Data
        /// is cast with as, so a null or non-Address payload is also ignored.
        /// </summary>
        private async Task AddAddress(Address address)
        {
            var options = new ModalOptions()
            {

                Size = ModalSize.Custom,
                SizeCustomClass = "modal-fifty-five",
                HideHeader = true,
                HideCloseButton = true
            };
            var parameters = new ModalParameters();
            parameters.Add("Addy", address);
            var modalResult = await Modal!.Show<EditAddressModalComponent>("Add Address", parameters, options).Result;
            if (!modalResult.Cancelled)
            {
                var updateAddress = modalResult.Data as Address;
                if (updateAddress != null)
                {
                    await SaveAddress(updateAddress);

                }

            }

        }
        /// <summary>
        /// Sends a POST to the address's id with null content, then reloads; for example, AddressId
        /// 42 becomes POST /api/AccountAddresses/42.
        /// </summary>
        private async Task SaveAddress(Address address)
        {


            await httpClient!.PostAsync($"/api/AccountAddresses/{address.AddressId}", null);
            await LoadAddressBook();

        }
        private async Task SubmitChanges(Address addy)
        {
            await blazoredModal!.CloseAsync(Blazored.Modal.Services.ModalResult.Ok(addy));
        }


        [Inject]
        private HttpClient? httpClient { get; set; }

        /// <summary>
        /// Starts empty so the first render, which happens before LoadAddressBook finishes, shows a
        /// count of 0 without any null check.
        /// </summary>
        private List<Address> bookAddresses = new List<Address>();


        private async Task Cancel()
        {
            await blazoredModal!.CancelAsync();
        }
    }
}
