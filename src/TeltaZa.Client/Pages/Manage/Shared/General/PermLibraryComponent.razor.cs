using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using System.Net.Http.Json;
using TeltaZa.Shared.Models.General;

namespace TeltaZa.Client.Pages.Manage.Shared.General;

/// <summary>
/// The permission library, shown in a modal: the saved permission presets, each of which can be
/// used (the modal closes with that PermissionPreset) or deleted, and a form that saves a new one.
/// </summary>
public partial class PermLibraryComponent
{
	[Inject] private HttpClient httpClient { get; set; } = default!;
	[CascadingParameter] public BlazoredModalInstance blazoredModal { get; set; } = default!;

	private List<PermissionPreset>? presets;
	private PermissionPreset newPreset = new();

	protected override async Task OnInitializedAsync() => await LoadPresets();

	private async Task LoadPresets()
	{
		presets = await httpClient.GetFromJsonAsync<List<PermissionPreset>>("/api/PermissionPresets");
	}

	private async Task UsePreset(PermissionPreset preset)
	{
		await blazoredModal.CloseAsync(ModalResult.Ok(preset));
	}

	private async Task DeletePreset(PermissionPreset preset)
	{
		await httpClient.DeleteAsync($"/api/PermissionPreset/{preset.Id}");
		await LoadPresets();
	}

	private async Task SavePreset()
	{
		await httpClient.PutAsJsonAsync("/api/PermissionPreset", newPreset);
		newPreset = new();
		await LoadPresets();
	}
}
