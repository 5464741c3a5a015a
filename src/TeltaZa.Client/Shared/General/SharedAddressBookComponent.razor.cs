/*
 * Shows an address picker inside a modal. It lists book addresses filtered by the current customer
 * account's country and marks the share-ship default with a red heart. Clicking a row clears
 * IsDrop and closes the modal with that address. Clicking a heart stores that address as the
 * default for the cart's ShipTo and re-reads the default from CartState. The component subscribes
 * to AppState's account-change event on init and reloads on each change; Dispose removes the
 * handler.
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
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;

namespace TeltaZa.Client.Shared.General
{
    public class SharedAddressBookComponent : ComponentBase, IDisposable
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h3");
            builder.AddContent(1, "Address Book  ");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "badge rounded-pill text-bg-light");
            builder.AddContent(4, "-- ");
            // Badge reads "-- " followed by the count, e.g. "-- 3".
            builder.AddContent(5, bookAddresses.Count);
            builder.CloseElement();
            builder.CloseElement();

            foreach (var addy in bookAddresses)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "bg-light border row m-2");
                builder.AddAttribute(8, "role", "button");
                builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SubmitChanges(addy)));
                builder.AddAttribute(10, "title", "Use this address");

                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "col-1");
                builder.AddAttribute(13, "style", "width: 4%");
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetAsDefault(addy)));
                // Stops the heart click from reaching the row, so setting a default does not also
                // select the address and close the modal.
                builder.AddEventStopPropagationAttribute(15, "onclick", true);
                builder.AddAttribute(16, "title", "Set as default");
                builder.OpenElement(17, "svg");
                // When favAddy is null, the comparison is against null and never matches, so every
                // heart is grey.
                builder.AddAttribute(18, "fill", addy.AddressId == favAddy?.AddressId ? "red" : "grey");
                builder.AddAttribute(19, "width", "21");
                builder.AddAttribute(20, "height", "21");
                builder.AddAttribute(21, "viewBox", "0 0 24 24");
                builder.AddAttribute(22, "xmlns", "http://www.w3.org/2000/svg");
                builder.AddMarkupContent(23, "<path d=\"M14 20.408c-.492.308-.903.546-1.192.709-.153.086-.308.17-.463.252h-.002a.75.75 0 01-.686 0 16.709 16.709 0 01-.465-.252 31.147 31.147 0 01-4.803-3.34C3.8 15.572 1 12.331 1 8.513 1 5.052 3.829 2.5 6.736 2.5 9.03 2.5 10.881 3.726 12 5.605 13.12 3.726 14.97 2.5 17.264 2.5 20.17 2.5 23 5.052 23 8.514c0 3.818-2.801 7.06-5.389 9.262A31.146 31.146 0 0114 20.408z\"></path>");
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(24, "\n        ");
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "col");
                builder.OpenComponent<AddressDisplayComponent>(27);
                builder.AddAttribute(28, "Addy", addy);
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
            }
        }

        [CascadingParameter] public IModalService? Modal { get; set; }
        [CascadingParameter] public BlazoredModalInstance? blazoredModal { get; set; }


        protected override async Task OnInitializedAsync()
        {
            // Subscribes before the first load so an account change during loading still triggers
            // a reload. Dispose must remove this same handler, or the event keeps calling into
            // this component for as long as that AppState instance lives.
            _appState!.CustomerAccountState.OnCustomerAccountChangedAsync += OnAccountChanged;

            await LoadAddressBook();

        }

        /// <summary>
        /// Raised from AppState rather than from a Blazor UI event, so the component does not
        /// re-render by itself; StateHasChanged is needed.
        /// </summary>
        private async Task OnAccountChanged()
        {
            await LoadAddressBook();
            StateHasChanged();
        }

        public void Dispose()
        {
            if (_appState != null)
            {
                _appState.CustomerAccountState.OnCustomerAccountChangedAsync -= OnAccountChanged;
            }
        }

        /// <summary>
        /// Country comes from the current customer account, e.g. "US" gives
        /// /api/BookAddressesByName/US. favAddy is refreshed only after a successful list response;
        /// otherwise both the list and the default keep their previous values.
        /// </summary>
        private async Task LoadAddressBook()
        {
            var country = _appState!.CustomerAccountState.GetCurrentCustomerAccount().Country;
            var queryResult = await _httpClient!.GetFromJsonAsync<ApiResponseResult<List<Address>>?>($"/api/BookAddressesByName/{country}");
            if (queryResult != null && queryResult.Success && queryResult.Result != null)
            {
                bookAddresses = queryResult.Result;
                favAddy = await _appState.CartState.GetShareShipDefault();
            }
        }
        private async Task SetAsDefault(Address addy)
        {
            // The route is built from the cart header's ShipTo and the address id. On success,
            // favAddy is re-read from CartState instead of being set to addy, so the heart shows
            // what CartState reports. On failure, the old default stays.
            var response = await _httpClient!.PutAsync($"/api/SSDefault/{_appState!.CartState.CartHeader.ShipTo}/{addy.AddressId}", null);
            if (response != null && response.IsSuccessStatusCode)
            {
                favAddy = await _appState.CartState.GetShareShipDefault();
            }
        }
        [Inject]
        private HttpClient? _httpClient { get; set; }

        private List<Address> bookAddresses = new List<Address>();

        [Inject]
        private AppState? _appState { get; set; }
        Address? favAddy;
        private async Task SubmitChanges(Address addy)
        {
            // Mutates the same instance that sits in bookAddresses, so the displayed list also
            // carries IsDrop = false afterwards.
            addy.IsDrop = false;
            await blazoredModal!.CloseAsync(Blazored.Modal.Services.ModalResult.Ok(addy));

        }
        private async Task Cancel()
        {
            await blazoredModal!.CancelAsync();
        }
    }
}
