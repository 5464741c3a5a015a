/*
 * Loads the tag classes and tag types for the filter lists, then on each search queries the
 * keyword and/or tag endpoints, merges the results and narrows them by the selected class and
 * type. Tags holds the merged search results, and FilteredTags is always rebuilt from it by
 * Filter. Viewing a tag opens a modal; if the modal is confirmed, the tag is posted to the save
 * endpoint and the search runs again.
 */
namespace TeltaZa.Client.Pages.Manage
{
	using Blazored.Modal;
	using Blazored.Modal.Services;
	using TeltaZa.Client.Pages.Manage.Shared.Tools;
	using TeltaZa.Shared.Models.General;
	using TeltaZa.Shared.Models.Tags;
	using Microsoft.AspNetCore.Components;
	using Microsoft.AspNetCore.Components.Web;
	using System.Net.Http.Json;

	public partial class TagEditor : ComponentBase
	{
		[Inject] private HttpClient httpClient { get; set; } = null!;
		[CascadingParameter] public IModalService Modal { get; set; } = null!;

		/// <summary>
		/// Keys match the strings searchBy is compared against in Search; "All" equals neither
		/// property name, so it runs both searches.
		/// </summary>
		Dictionary<string, string> searchOptions = new() { { nameof(TETag.Tag), nameof(TETag.Tag) }, { nameof(TETag.Keywords), nameof(TETag.Keywords) }, { "All", "All" } };
		private string searchBy = "All";
		private string searchTerm = "";
		List<TETag> Tags = new();
		List<TETag> FilteredTags = new();
		List<string> classes = new();
		private string selectedClass = "";
		List<string> types = new();
		private string selectedType = "";
		private bool loading = false;

		protected override async Task OnInitializedAsync()
		{
			classes = new();
			types = new();

			var apiBaseClasses = await httpClient.GetFromJsonAsync<ApiResponseResult<List<string>>>("/api/Tag/TagClasses");

			if (apiBaseClasses != null && apiBaseClasses.Success && apiBaseClasses.Result != null)
			{
				// "All" is added only when the request succeeds; otherwise the list stays empty
				// and selectedClass stays "", which Filter also treats as no filter.
				classes.Add("All");
				classes.AddRange(apiBaseClasses.Result);
				selectedClass = "All";
			}

			var apiBaseTypes = await httpClient.GetFromJsonAsync<ApiResponseResult<List<string>>>("/api/Tag/TagTypes");

			if (apiBaseTypes != null && apiBaseTypes.Success && apiBaseTypes.Result != null)
			{
				types.Add("All");
				types.AddRange(apiBaseTypes.Result);
				selectedType = "All";
			}
		}

		private async Task Search()
		{
			loading = true;
			Tags = new List<TETag>();
			FilteredTags = new List<TETag>();

			// Renders the cleared lists and loading flag before the awaited requests start.
			StateHasChanged();

			if (!string.IsNullOrEmpty(searchTerm))
			{
				ApiResponseResult<List<TETag>>? apiBase;

				// The checks are negated: "All" runs both searches, Tag runs only the tag search,
				// and Keywords runs only the keyword search.
				if (searchBy != nameof(TETag.Tag))
				{
					apiBase = await httpClient.GetFromJsonAsync<ApiResponseResult<List<TETag>>>("/api/Tag/SearchByKeyword/" + searchTerm);
					if (apiBase != null && apiBase.Success && apiBase.Result != null)
					{
						Tags.AddRange(apiBase.Result);
					}
				}

				if (searchBy != nameof(TETag.Keywords))
				{
					apiBase = await httpClient.GetFromJsonAsync<ApiResponseResult<List<TETag>>>("/api/Tag/SearchByTag/" + searchTerm);
					if (apiBase != null && apiBase.Success && apiBase.Result != null)
					{
						Tags.AddRange(apiBase.Result);
					}
				}

				if (Tags.Count() > 1)
				{
					// Counts how often each TagId occurs across both result lists, keeping the
					// first instance. For example, tag 5 returned by both searches has a count of
					// 2 and sorts before tag 7, which was returned once.
					Tags = Tags.GroupBy(x => x.TagId).Select(y => new { tag = y.FirstOrDefault(), count = y.Count() }).OrderByDescending(g => g.count).Select(x => x.tag).Distinct().ToList();
				}
			}

			Filter();

			loading = false;
		}

		private async Task Enter(KeyboardEventArgs e)
		{
			// Compares the physical key code, so both the main Enter key and the numpad Enter key
			// trigger a search.
			if (e.Code == "Enter" || e.Code == "NumpadEnter")
			{
				await Search();
			}
		}

		private async Task ViewTag(TETag Tag)
		{
			var options = new ModalOptions()
			{
				Size = ModalSize.Custom,
				SizeCustomClass = "modal-eighty-eight",
			};

			var parameters = new ModalParameters().Add("TagDetail", Tag);

			// A TagId of 0 or below is shown with the title "Add Tag".
			var modalref = Modal.Show<TagComponent>(Tag.TagId > 0 ? $"Tag Details {Tag.TagId.ToString()}" : "Add Tag", parameters, options);

			var modalresult = await modalref.Result;

			if (!modalresult.Cancelled)
			{
				// Posts the same Tag object that was handed to the modal, then reruns Search to
				// reload the list.
				await httpClient.PostAsJsonAsync("/api/Tag/SaveTag", Tag);
				await Search();
			}
		}

		private void Filter()
		{
			// An empty selection or "All" lets every tag through that criterion.
			FilteredTags = Tags.Where(x => (string.IsNullOrEmpty(selectedClass) || selectedClass == "All" || x.TagClass == selectedClass) &&
			(string.IsNullOrEmpty(selectedType) || selectedType == "All" || x.TagType == selectedType)).ToList();
		}
	}
}
