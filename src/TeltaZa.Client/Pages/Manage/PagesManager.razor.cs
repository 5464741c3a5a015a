/*
 * Admin page that lists pages fetched from the API, linking each one to its editor and to its
 * public path, and adds a new page through a modal form. OnInitializedAsync awaits LoadPages,
 * which replaces the pages list only on a successful, non-null result. AddPage posts the object
 * given to the modal and then reloads, so the table is always rebuilt from the server's list.
 */
using System.Net.Http.Json;
using BlazorContextMenu;
using TeltaZa.Shared;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Orders;
using Microsoft.AspNetCore.Components;
using Microsoft.FeatureManagement;
using Blazored.LocalStorage;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TeltaZa.Client.Pages.Manage;
using TeltaZa.Client.Pages.Manage.Shared;
using TeltaZa.Client.Services;
using TeltaZa.Client.Pages.Manage.Shared.DynamicPage;
using TeltaZa.Shared.Models.DynamicPage;
using BlazorInputMask;
using Microsoft.AspNetCore.Components.Routing;
using Blazored.Modal.Services;
using Blazored.Modal;
using Microsoft.AspNetCore.Http;
using Blazored.Toast.Services;
using Blazored.Toast;
using Microsoft.AspNetCore.WebUtilities;
using System.Web;

namespace TeltaZa.Client.Pages.Manage {
    [Route("/manage/pagesmanager")]
    [Layout(typeof(AdminLayout))]
    public class PagesManager : ComponentBase{
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private HttpClient httpClient { get; set; }

        [CascadingParameter] public IModalService Modal { get; set; }

        /// <summary>
        /// Starts empty, so a render before the load completes shows only the header row.
        /// </summary>
        private List<Page> pages = new List<Page>();

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row text-end mb-3");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddPage));
            builder.AddAttribute(6, "class", "btn btn-sm btn-info ms-auto");
            builder.AddContent(7, "Add Page");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(8, "\n");

            builder.OpenElement(9, "table");
            builder.AddAttribute(10, "class", "table table-striped");
            builder.AddMarkupContent(11, "<thead><tr><th scope=\"col\">Name</th>\n            <th scope=\"col\">Path</th></tr></thead>\n    ");
            builder.OpenElement(12, "tbody");
            foreach (var page in pages) {
                builder.OpenElement(13, "tr");
                builder.OpenElement(14, "td");
                builder.AddAttribute(15, "class", "col-2");
                builder.OpenElement(16, "a");
                // The editor link uses the page's Id as its route segment.
                builder.AddAttribute(17, "href", "/manage/pageeditor/" + page.PageId.ToString());
                builder.AddAttribute(18, "title", "Edit Page");
                builder.AddContent(19, page.PageName);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(20, "\n                ");
                builder.OpenElement(21, "td");
                builder.AddAttribute(22, "class", "col-auto");
                builder.OpenElement(23, "a");
                // The href is relative, with PrePath joined directly to PagePath and no separator
                // added. The displayed text prefixes the app's BaseUri so the user sees the full
                // address.
                builder.AddAttribute(24, "href", page.PrePath + page.PagePath);
                builder.AddAttribute(25, "title", "View Page");
                builder.AddContent(26, navigationManager.BaseUri + page.PrePath + page.PagePath);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync() {
            await LoadPages();
        }

        private async Task LoadPages() {
            var response = await httpClient.GetFromJsonAsync<ApiResponseResult<List<Page>>>("/api/pages");
            // A null response, a failed result or a null Result each leave the current list
            // unchanged.
            if (response != null && response.Success && response.Result != null) {
                pages = response.Result;
             }
            // Re-renders after the list changes. This also covers calls from AddPage, which run
            // after the lifecycle render.
            StateHasChanged();
        }

        private async Task AddPage() {
            Page newPage = new Page();
            var option = new ModalOptions() {
                Size = ModalSize.Custom,
                SizeCustomClass = "modal-eighty-eight"
            };
            var formOptions = new ModalParameters() {
                { nameof(AddPageComponent.EditPage), newPage }
            };

            var formModal = Modal.Show<AddPageComponent>($"Add New Page", formOptions, option);
            var result = await formModal.Result;

            if (!result.Cancelled) {
                // The object posted is newPage itself, the instance handed to the modal.
                // result.Data is not read.
                await httpClient.PostAsJsonAsync<Page>("/api/pages", newPage);
                await LoadPages();
            }
        }
    }
}
