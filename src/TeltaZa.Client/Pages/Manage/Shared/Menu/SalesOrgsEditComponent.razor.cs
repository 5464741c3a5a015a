/*
 * Shows sales organizations loaded from the API and edits them one at a time through a shared form
 * model. Loading fills the list and asks for a re-render, editing puts the chosen list entry into
 * the form model, and saving posts or puts that model, then clears it and reloads.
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
    public partial class SalesOrgsEditComponent
    {

        [Inject]
        private HttpClient httpClient { get; set; }

        private List<SalesOrganization> salesOrganizations;

        /// <summary>
        /// Starts as a blank instance so the form has a model to bind before any entry is chosen.
        /// </summary>
        private SalesOrganization salesOrganization = new SalesOrganization();

        protected override async Task OnInitializedAsync()
        {
            LoadSalesOrgs();
        }

        private async Task LoadSalesOrgs()
        {
            salesOrganizations = await httpClient.GetFromJsonAsync<List<SalesOrganization>>("/api/SalesOrg");
            StateHasChanged();
        }

        private async Task EditSalesOrg(int ID)
        {
            // Yields null when no loaded entry has the given ID.
            salesOrganization = salesOrganizations.FirstOrDefault(x => x.ID == ID);
            StateHasChanged();
        }

        private async Task DeleteSalesOrg(int ID)
        {
          
        }

        private async Task SaveSalesOrg()
        {
            // Entries with an ID above zero go by POST and others by PUT to the same endpoint; a
            // failure status throws before the form is reset.
            if (salesOrganization.ID > 0)
            {
                var response = await httpClient.PostAsJsonAsync("/api/SalesOrg", salesOrganization);
                response.EnsureSuccessStatusCode();
            }
            else
            {
                var response = await httpClient.PutAsJsonAsync("/api/SalesOrg", salesOrganization);
                response.EnsureSuccessStatusCode();
            }
            // Clearing comes after the request succeeds, so the sent values stay in the form if it
            // throws.
            salesOrganization = new();
            LoadSalesOrgs();
        }


    }
}
