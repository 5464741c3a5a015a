/*
 * Edits a menu node in a Blazored modal by changing the passed-in MenuNode directly, and Save
 * closes the modal with that same node as the Ok result. Permissions picked in a library modal are
 * written into the node, then copied back into Perms for display. A chosen logo is uploaded as
 * multipart form data, and the response body becomes the node's LogoUrl. Tag search merges results
 * from up to three endpoints and ranks tags returned by several of them first.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using System.Text.Json;
using TeltaZa.Shared.Models.Menus;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Net.Http.Json;
using static System.Net.WebRequestMethods;
using TeltaZa.Shared.Models.General;
using System.Net.Http.Headers;
using TeltaZa.Client.Pages.Manage.Shared.General;
using TeltaZa.Shared.Models.Tags;

namespace TeltaZa.Client.Pages.Manage.Shared.Menu;

public partial class MenuNodeEditComponent
{
	[Inject] private HttpClient httpClient { get; set; }
	[CascadingParameter] public BlazoredModalInstance blazoredModal { get; set; }

	[CascadingParameter] public IModalService Modal { get; set; }

	#region Parameters

	[Parameter] public MenuNode menuNode { get; set; }

	[Parameter]
	public Action<MenuNode> OnEditCompleted { get; set; }
	[Parameter]
	public Action OnCanceled { get; set; }


	#endregion

	protected override async Task OnInitializedAsync()
	{
		// Perms starts from the node's current permission lists, and it must exist before
		// SetPermsValues runs, since that method writes into it without creating it.
		Perms = new PermissionPreset()
		{
			customerGroups = menuNode.CustomerGroups,
			customerTypes = menuNode.CustomerTypes,
			salesOrganizations = menuNode.SalesOrgs,
			menuUserTypes = menuNode.MenuUserTypes
		};
		StateHasChanged();
	}

	private List<TETag> TagsSearch = new List<TETag>();

	private string tagSearchTerm = "";

	private async Task ShowPermLibrary()
	{
		var options = new ModalOptions()
		{
			Size = ModalSize.Custom,
			SizeCustomClass = "modal-fifty-five"
		};


		var resultAddEdit = await this.Modal.Show<PermLibraryComponent>("Permissions Library", options).Result;

		// A cancelled or empty result leaves both the node and unsavedPerms as they were.
		if (resultAddEdit.Cancelled || resultAddEdit.Data == null)
		{
			return;
		}

		PermissionPreset newPerms = (PermissionPreset)resultAddEdit.Data;

		PermsChanged(newPerms);

	}

	private PermissionPreset? Perms { get; set; }

	private async Task SetPermsValues()
	{
		Perms.customerGroups = menuNode.CustomerGroups;
		Perms.customerTypes = menuNode.CustomerTypes;
		Perms.salesOrganizations = menuNode.SalesOrgs;
		Perms.menuUserTypes = menuNode.MenuUserTypes;
		StateHasChanged();
	}

	/// <summary>
	/// The node is updated first and Perms is then refreshed from it, so the editor shows exactly
	/// what Save will return.
	/// </summary>
	private async void PermsChanged(PermissionPreset perms)
	{
		// Nothing in this component clears this flag once it is set.
		unsavedPerms = true;
		menuNode.CustomerGroups = perms.customerGroups;
		menuNode.CustomerTypes = perms.customerTypes;
		menuNode.SalesOrgs = perms.salesOrganizations;
		menuNode.MenuUserTypes = perms.menuUserTypes;
		await SetPermsValues();
	}

	private bool unsavedPerms = false;

	private async void LoadLogoImage(InputFileChangeEventArgs e)
	{
		_menuImage = e.File;

		using var content = new MultipartFormDataContent();

		HttpResponseMessage response;
		try
		{
			// Files larger than 512000 bytes make OpenReadStream throw, and no logo is sent.
			var fileContent = new StreamContent(_menuImage.OpenReadStream(maxAllowedSize: 512000));
			fileContent.Headers.ContentType = new MediaTypeHeaderValue(_menuImage.ContentType);

			content.Add(
				content: fileContent,
				name: "\"logoFile\"",
				fileName: _menuImage.Name);

			response = await httpClient.PostAsync("/api/menu/logo", content);
		}
		catch (IOException)
		{
			return;
		}
		// Whatever text the upload endpoint returns is stored as the logo URL.
		menuNode.LogoUrl = await response.Content.ReadAsStringAsync();
		StateHasChanged();
	}

	private IBrowserFile _menuImage;

	private async Task SaveMenuNode()
	{
		// The caller reads the edited node from the result data, so unsaved changes go back only
		// through this Ok result.
		await blazoredModal.CloseAsync(ModalResult.Ok(menuNode));
	}

	private async Task CascadePerms()
	{
		// No body is sent: the node id in the path is the only input, and the response is not
		// read.
		await httpClient.PostAsync($"/api/menu/cascade/{menuNode.MenuNodeID}", null);
	}

	private async void EditCanceled()
	{
		await blazoredModal.CancelAsync();
	}

	private async Task SearchTags()
	{
		// Clearing and rendering before the awaits removes results from an earlier search while
		// the new requests run.
		TagsSearch = new List<TETag>();
		StateHasChanged();
		if (!string.IsNullOrEmpty(tagSearchTerm))
		{
			var searchByKeyword = await httpClient.GetFromJsonAsync<ApiResponseResult<List<TETag>>>("/api/Tag/SearchByKeyword/" + tagSearchTerm);
			if (searchByKeyword is not null && searchByKeyword.Success && searchByKeyword.Result is not null)
			{
				TagsSearch.AddRange(searchByKeyword.Result);
			}

			var searchByTag = await httpClient.GetFromJsonAsync<ApiResponseResult<List<TETag>>>("/api/Tag/SearchByTag/" + tagSearchTerm);
			if (searchByTag is not null && searchByTag.Success && searchByTag.Result is not null)
			{
				TagsSearch.AddRange(searchByTag.Result);
			}

			// Only a term that parses as an integer also gets a lookup by tag id.
			bool isTagInt = int.TryParse(tagSearchTerm, out int tagId);
			if (isTagInt)
			{
				var searchByTagId = await httpClient.GetFromJsonAsync<ApiResponseResult<TETag>>("/api/Tag/TagDetail/" + tagSearchTerm);
				if (searchByTagId is not null && searchByTagId.Success && searchByTagId.Result is not null)
				{
					TagsSearch.Add(searchByTagId.Result);
				}
			}

			if (TagsSearch.Count() > 1)//sorted by most searches
			{
				// Tags are grouped by TagId and ordered by how many lookups returned them. For
				// example, if tag 5 came from both the keyword and tag searches and tag 7 from
				// only one, the list becomes 5 then 7, with each id listed once.
				TagsSearch = TagsSearch
							  .GroupBy(x => x.TagId)
							  .Select(y => new { tag = y.FirstOrDefault(), count = y.Count() })
							  .OrderByDescending(g => g.count)
							  .Select(x => x.tag)
							  .Distinct()
							  .ToList();
			}
		}
	}

	private void RemoveTag(int tag)
	{
		menuNode.TagIds.Remove(tag);
		StateHasChanged();
	}

	private void AddTag(int tag)
	{
		// The Contains check keeps each tag id in the node's list at most once.
		if (!menuNode.TagIds.Contains(tag))
		{
			menuNode.TagIds.Add(tag);
		}
		StateHasChanged();
	}


}
