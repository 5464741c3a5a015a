/*
 * Hosts EditAddressComponent as Blazored modal content and passes Addy through unchanged. The
 * child's completion callback becomes an Ok modal result carrying the edited address, and its
 * cancel callback becomes a cancelled result. Callers such as AddressBookComponent await that
 * result to decide whether to save.
 */
using TeltaZa.Client.Code;
using TeltaZa.Shared.Models.Addresses;
using TeltaZa.Shared.Models.General;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Immutable;
using System.Net.Http.Json;

namespace TeltaZa.Client.Shared.General
{
    public class EditAddressModalComponent : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditAddressComponent>(0);
            builder.AddAttribute(1, "Addy", Addy);
            // Plain Action delegates rather than EventCallbacks, so the child's callbacks do not
            // trigger a re-render of this component. They only close the modal.
            builder.AddAttribute(2, "OnEditCompleted", new Action<Address>(AddressEditCompleteHandler));
            builder.AddAttribute(3, "OnCanceled", new Action(AddressEditCanceled));
            builder.CloseComponent();
        }

        [CascadingParameter] public Blazored.Modal.BlazoredModalInstance? blazoredModal { get; set; }
        private async void AddressEditCompleteHandler(Address address)
        {

            await blazoredModal!.CloseAsync(Blazored.Modal.Services.ModalResult.Ok(address));

        }
      

        private async void AddressEditCanceled()
        {
            await blazoredModal!.CancelAsync();
        }
        [Inject]
        private HttpClient? httpClient { get; set; }
      
        [Parameter]
        [EditorRequired]
        public Address Addy { get; set; } = new Address();
    }
}
