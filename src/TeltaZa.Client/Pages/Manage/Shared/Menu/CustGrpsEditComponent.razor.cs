/*
 * Lists customer groups from /api/CustGrp and keeps one group in an edit form. EditCustomerGroup
 * loads a group from the fetched list into the form by ID. SaveCustomerGroup sends the form, then
 * resets it to a blank group and reloads the list.
 */
using TeltaZa.Shared.Models.Menus;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace TeltaZa.Client.Pages.Manage.Shared.Menu
{
    public partial class CustGrpsEditComponent
    {

        [Inject]
        private HttpClient httpClient { get; set; }

        private List<CustomerGroup> customerGroups;

        private CustomerGroup customerGroup = new CustomerGroup();

        protected override async Task OnInitializedAsync()
        {
            LoadCustGrps();
        }

        private async Task LoadCustGrps()
        {
            customerGroups = await httpClient.GetFromJsonAsync<List<CustomerGroup>>("/api/CustGrp");
            StateHasChanged();
        }

        private async Task EditCustomerGroup(int ID)
        {
            customerGroup = customerGroups.FirstOrDefault(x => x.ID == ID);
            StateHasChanged();
        }

        private async Task SaveCustomerGroup()
        {
            // A positive ID is sent by POST, and an ID of zero or below by PUT.
            // EnsureSuccessStatusCode throws on a failed status, which skips the form reset and
            // list reload below.
            if (customerGroup.ID > 0)
            {
                var response = await httpClient.PostAsJsonAsync("/api/CustGrp", customerGroup);
                response.EnsureSuccessStatusCode();
            }
            else
            {
                var response = await httpClient.PutAsJsonAsync("/api/CustGrp", customerGroup);
                response.EnsureSuccessStatusCode();
            }
            customerGroup = new();
            LoadCustGrps();
        }


    }
}
