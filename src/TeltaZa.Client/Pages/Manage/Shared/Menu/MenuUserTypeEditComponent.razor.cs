/*
 * Lists menu user types fetched from the API and lets one be picked, edited and saved back.
 * Loading fills the list, editing moves one list entry into the form model, and saving sends that
 * model, swaps in a blank one and reloads the list.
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
    public partial class MenuUserTypeEditComponent
    {

        [Inject]
        private HttpClient httpClient { get; set; }

        private List<MenuUserType> menuUserTypes;

        private MenuUserType menuUserType = new MenuUserType();

        protected override async Task OnInitializedAsync()
        {
            LoadMenuUserTypes();
        }

        private async Task LoadMenuUserTypes()
        {
            menuUserTypes = await httpClient.GetFromJsonAsync<List<MenuUserType>>("/api/MenuUserTypes");
            StateHasChanged();
        }

        private async Task EditMenuUserTypes(int ID)
        {
            // Yields null when no entry in the loaded list has the given ID.
            menuUserType = menuUserTypes.FirstOrDefault(x => x.ID == ID);
            StateHasChanged();
        }

        public async Task SaveMenuUserType()
        {
            // A positive ID is sent with POST and any other with PUT, both to the same endpoint; a
            // failure status throws here, so the form is then neither cleared nor reloaded.
            if (menuUserType.ID > 0)
            {
                var response = await httpClient.PostAsJsonAsync("/api/MenuUserType", menuUserType);
                response.EnsureSuccessStatusCode();
            }
            else
            {
                var response = await httpClient.PutAsJsonAsync("/api/MenuUserType", menuUserType);
                response.EnsureSuccessStatusCode();
            }
            // A fresh model empties the form for the next entry before the list is fetched again.
            menuUserType = new();
            LoadMenuUserTypes();
        }


    }
}
