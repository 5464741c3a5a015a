/*
 * Lists customer types from /api/CustType and keeps one type in an edit form. EditCustomerType
 * loads a type from the fetched list into the form by ID. SaveCustomerType sends the form, then
 * resets it to a blank type and reloads the list.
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
    public partial class CustTypesEditComponent
    {

        [Inject]
        private HttpClient httpClient { get; set; }

        private List<CustomerType> customerTypes;

        private CustomerType customerType = new CustomerType();

        protected override async Task OnInitializedAsync()
        {
            LoadCustTypes();
        }

        private async Task LoadCustTypes()
        {
            customerTypes = await httpClient.GetFromJsonAsync<List<CustomerType>>("/api/CustType");
            StateHasChanged();
        }

        private async Task EditCustomerType(int ID)
        {
            customerType = customerTypes.FirstOrDefault(x => x.ID == ID);
            StateHasChanged();
        }

        private async Task SaveCustomerType()
        {
            // A positive ID goes by POST, and zero or below by PUT. A failed status throws from
            // EnsureSuccessStatusCode, so the form keeps its values and the list is not reloaded.
            if (customerType.ID > 0)
            {
                var response = await httpClient.PostAsJsonAsync("/api/CustType", customerType);
                response.EnsureSuccessStatusCode();
            }
            else
            {
                var response = await httpClient.PutAsJsonAsync("/api/CustType", customerType);
                response.EnsureSuccessStatusCode();
            }
            customerType = new();
            LoadCustTypes();
        }


    }
}
