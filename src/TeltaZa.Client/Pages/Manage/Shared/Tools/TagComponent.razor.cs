/*
 * Shows one TETag as a Bootstrap form inside a Blazored modal. The markup is built by hand in
 * BuildRenderTree rather than from Razor markup. OnInitializedAsync runs first: it decides whether
 * the form is read-only (the tag already has a positive TagId), then fills the channel, class and
 * type drop-down lists from three API lookups. Every input is two-way bound, so edits go straight
 * into the TagDetail object passed in by the parent. For a new tag, the Save button closes the
 * modal and returns that same object as an Ok result. For an existing tag, the inputs are locked,
 * extra detail rows are shown and there is no Save button.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Globalization;
using System.Net.Http.Json;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Tags;


namespace TeltaZa.Client.Pages.Manage.Shared.Tools;


/// <summary>
/// The render tree is written directly, so each builder call's sequence number identifies its place
/// in the source for Blazor's diffing; keep every number tied to one position and never give two
/// different positions the same number.
/// </summary>
public class TagComponent: ComponentBase
{
	#region Properties
	#region Injections
	/// <summary>
	/// Used only by OnInitializedAsync, for the three drop-down lookups.
	/// </summary>
	[Inject]
	HttpClient httpClient { get; set; }
	#endregion


	#region Modals

	/// <summary>
	/// Cascaded from the hosting Blazored modal; SaveTag and Cancel both call it, so the component
	/// must be opened through a modal for those to work.
	/// </summary>
	[CascadingParameter]
	public BlazoredModalInstance blazoredModal { get; set; }

	[CascadingParameter]
	public IModalService Modal { get; set; }

	#endregion


	#region Entities

	/// <summary>
	/// The binders assign into this instance's properties, so the parent's object changes as the
	/// user types, before Save is pressed.
	/// </summary>
	[Parameter, EditorRequired]
	public TETag TagDetail { get; set; }

	#endregion


	#region Styling/Visibility
	/// <summary>
	/// Set once in OnInitializedAsync and never changed afterwards: false for a new tag (TagId 0),
	/// true for an existing one (for example TagId 17), which locks every input and switches the
	/// form to its read-only layout.
	/// </summary>
	private bool disabled = false;
	#endregion


	#region DropDowns
	/// <summary>
	/// Each list stays empty until its lookup returns, so selects rendered before then have no
	/// options; a successful lookup adds a leading empty entry followed by the server's values.
	/// </summary>
	private List<string> channels = new List<string>();
	private List<string> classes = new List<string>();
	private List<string> types = new List<string>();
	#endregion
	#endregion


	#region Rendering
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// With no tag there is nothing to bind to, so the component renders nothing at all, not
		// even the Save button.
		if (TagDetail == null)
		{
			return;
		}

		// Tag / Keywords
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "row mt-2");
		// Static label HTML is emitted as a single markup block, since it never changes between
		// renders.
		builder.AddMarkupContent(2, "<div class=\"col-6 col-md-3 text-end\"><h3>Tag</h3></div>\n\t\t");
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "col-6 col-md-3");
		builder.OpenElement(5, "input");
		builder.AddAttribute(6, "class", "form-control");
		builder.AddAttribute(7, "type", "text");
		builder.AddAttribute(8, "disabled", disabled);
		builder.AddAttribute(9, "value", BindConverter.FormatValue(TagDetail.Tag));
		// onchange fires when the text box commits its value (typically on blur), not on every
		// keystroke, so TagDetail.Tag only updates then.
		builder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => TagDetail.Tag = value, TagDetail.Tag));
		builder.SetUpdatesAttributeName("value");
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(11, "\n\t\t");
		builder.AddMarkupContent(12, "<div class=\"col-6 col-md-3 text-end\"><h3>Keywords</h3></div>\n\t\t");
		builder.OpenElement(13, "div");
		builder.AddAttribute(14, "class", "col-6 col-md-3");
		builder.OpenElement(15, "input");
		builder.AddAttribute(16, "class", "form-control");
		builder.AddAttribute(17, "type", "text");
		builder.AddAttribute(18, "disabled", disabled);
		builder.AddAttribute(19, "value", BindConverter.FormatValue(TagDetail.Keywords));
		builder.AddAttribute(20, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => TagDetail.Keywords = value, TagDetail.Keywords));
		builder.SetUpdatesAttributeName("value");
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(21, "\n\t");

		// Description / Channel
		builder.OpenElement(22, "div");
		builder.AddAttribute(23, "class", "row mt-2");
		builder.AddMarkupContent(24, "<div class=\"col-6 col-md-3 text-end\"><h3>Description</h3></div>\n\t\t");
		builder.OpenElement(25, "div");
		builder.AddAttribute(26, "class", "col-6 col-md-3");
		builder.OpenElement(27, "input");
		builder.AddAttribute(28, "class", "form-control");
		builder.AddAttribute(29, "type", "text");
		builder.AddAttribute(30, "disabled", disabled);
		builder.AddAttribute(31, "value", BindConverter.FormatValue(TagDetail.TagDescription));
		builder.AddAttribute(32, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => TagDetail.TagDescription = value, TagDetail.TagDescription));
		builder.SetUpdatesAttributeName("value");
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(33, "\n\t\t");
		builder.AddMarkupContent(34, "<div class=\"col-6 col-md-3 text-end\"><h3>Channel</h3></div>\n\t\t");
		builder.OpenElement(35, "div");
		builder.AddAttribute(36, "class", "col-6 col-md-3");
		builder.OpenElement(37, "select");
		builder.AddAttribute(38, "class", "form-select");
		builder.AddAttribute(39, "disabled", disabled);
		builder.AddAttribute(40, "value", BindConverter.FormatValue(TagDetail.Channel));
		// Selects use oninput, so the tag property changes as soon as a different option is
		// picked.
		builder.AddAttribute(41, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => TagDetail.Channel = value, TagDetail.Channel));
		builder.SetUpdatesAttributeName("value");
		// Every option reuses sequence numbers 42–44; a loop repeating the same numbers is
		// allowed, and the diff matches options by their order.
		foreach (var channel in channels)
		{
			builder.OpenElement(42, "option");
			builder.AddAttribute(43, "value", channel);
			builder.AddContent(44, channel);
			builder.CloseElement();
		}
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(45, "\n\t");

		// Activate / Deactivate dates
		builder.OpenElement(46, "div");
		builder.AddAttribute(47, "class", "row mt-2");
		builder.AddMarkupContent(48, "<div class=\"col-6 col-md-3 text-end\"><h3>Activate Date</h3></div>\n\t\t");
		builder.OpenElement(49, "div");
		builder.AddAttribute(50, "class", "col-6 col-md-3");
		builder.OpenElement(51, "input");
		builder.AddAttribute(52, "class", "form-control");
		builder.AddAttribute(53, "type", "date");
		builder.AddAttribute(54, "disabled", disabled);
		// HTML date inputs exchange values as yyyy-MM-dd, so formatting and parsing both use that
		// pattern with the invariant culture to stay independent of the user's locale; a cleared
		// input binds back as null through the DateTime? binder.
		builder.AddAttribute(55, "value", BindConverter.FormatValue(TagDetail.ActivateDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
		builder.AddAttribute(56, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime? value) => TagDetail.ActivateDate = value, TagDetail.ActivateDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
		builder.SetUpdatesAttributeName("value");
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(57, "\n\t\t");
		builder.AddMarkupContent(58, "<div class=\"col-6 col-md-3 text-end\"><h3>Deactivate Date</h3></div>\n\t\t");
		builder.OpenElement(59, "div");
		builder.AddAttribute(60, "class", "col-6 col-md-3");
		builder.OpenElement(61, "input");
		builder.AddAttribute(62, "class", "form-control");
		builder.AddAttribute(63, "type", "date");
		builder.AddAttribute(64, "disabled", disabled);
		builder.AddAttribute(65, "value", BindConverter.FormatValue(TagDetail.DeactivateDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
		builder.AddAttribute(66, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime? value) => TagDetail.DeactivateDate = value, TagDetail.DeactivateDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
		builder.SetUpdatesAttributeName("value");
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(67, "\n\t");

		// Type / Class
		builder.OpenElement(68, "div");
		builder.AddAttribute(69, "class", "row mt-2");
		builder.AddMarkupContent(70, "<div class=\"col-6 col-md-3 text-end\"><h3>Type</h3></div>\n\t\t");
		builder.OpenElement(71, "div");
		builder.AddAttribute(72, "class", "col-6 col-md-3");
		builder.OpenElement(73, "select");
		builder.AddAttribute(74, "class", "form-select");
		builder.AddAttribute(75, "disabled", disabled);
		builder.AddAttribute(76, "value", BindConverter.FormatValue(TagDetail.TagType));
		builder.AddAttribute(77, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => TagDetail.TagType = value, TagDetail.TagType));
		builder.SetUpdatesAttributeName("value");
		// Options come from the types list loaded from /api/Tag/TagTypes; a blank first entry
		// exists only if that lookup succeeded.
		foreach (var type in types)
		{
			builder.OpenElement(78, "option");
			builder.AddAttribute(79, "value", type);
			builder.AddContent(80, type);
			builder.CloseElement();
		}
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(81, "\n\t\t");
		builder.AddMarkupContent(82, "<div class=\"col-6 col-md-3 text-end\"><h3>Class</h3></div>\n\t\t");
		builder.OpenElement(83, "div");
		builder.AddAttribute(84, "class", "col-6 col-md-3");
		builder.OpenElement(85, "select");
		builder.AddAttribute(86, "class", "form-select");
		builder.AddAttribute(87, "disabled", disabled);
		builder.AddAttribute(88, "value", BindConverter.FormatValue(TagDetail.TagClass));
		builder.AddAttribute(89, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => TagDetail.TagClass = value, TagDetail.TagClass));
		builder.SetUpdatesAttributeName("value");
		foreach (var tagClass in classes)
		{
			builder.OpenElement(90, "option");
			builder.AddAttribute(91, "value", tagClass);
			builder.AddContent(92, tagClass);
			builder.CloseElement();
		}
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		// Read-only details of an existing tag
		if (disabled)
		{
			builder.OpenElement(93, "div");
			builder.AddAttribute(94, "class", "row mt-2");
			builder.AddMarkupContent(95, "<div class=\"col-6 col-md-3 text-end\"><h3>Sort Order</h3></div>\n\t\t\t");
			builder.OpenElement(96, "div");
			builder.AddAttribute(97, "class", "col-6 col-md-3");
			builder.OpenElement(98, "input");
			builder.AddAttribute(99, "class", "form-control");
			builder.AddAttribute(100, "type", "text");
			// A name-only attribute renders as a bare disabled attribute, so these fields are
			// locked regardless of the disabled field.
			builder.AddAttribute(101, "disabled");
			builder.AddAttribute(102, "value", BindConverter.FormatValue(TagDetail.ListSortOrder));
			// ListSortOrder is an int?, so the binder parses the text into a nullable integer.
			builder.AddAttribute(103, "onchange", EventCallback.Factory.CreateBinder(this, (int? value) => TagDetail.ListSortOrder = value, TagDetail.ListSortOrder));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(104, "\n\t\t\t");
			builder.AddMarkupContent(105, "<div class=\"col-6 col-md-3 text-end\"><h3>Filter Help</h3></div>\n\t\t\t");
			builder.OpenElement(106, "div");
			builder.AddAttribute(107, "class", "col-6 col-md-3");
			builder.OpenElement(108, "input");
			builder.AddAttribute(109, "class", "form-control");
			builder.AddAttribute(110, "type", "text");
			builder.AddAttribute(111, "disabled");
			builder.AddAttribute(112, "value", BindConverter.FormatValue(TagDetail.FilterHelp));
			builder.AddAttribute(113, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => TagDetail.FilterHelp = value, TagDetail.FilterHelp));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(114, "\n\t\t");
			builder.OpenElement(115, "div");
			builder.AddAttribute(116, "class", "row mt-2");
			builder.AddMarkupContent(117, "<div class=\"col-6 col-md-3 text-end\"><h3>Material Number</h3></div>\n\t\t\t");
			builder.OpenElement(118, "div");
			builder.AddAttribute(119, "class", "col-6 col-md-3");
			builder.OpenElement(120, "input");
			builder.AddAttribute(121, "class", "form-control");
			builder.AddAttribute(122, "type", "text");
			builder.AddAttribute(123, "disabled");
			builder.AddAttribute(124, "value", BindConverter.FormatValue(TagDetail.MaterialNumberField));
			builder.AddAttribute(125, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => TagDetail.MaterialNumberField = value, TagDetail.MaterialNumberField));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(126, "\n\t\t\t");
			builder.AddMarkupContent(127, "<div class=\"col-6 col-md-3 text-end\"><h3>Source Table</h3></div>\n\t\t\t");
			builder.OpenElement(128, "div");
			builder.AddAttribute(129, "class", "col-6 col-md-3");
			builder.OpenElement(130, "input");
			builder.AddAttribute(131, "class", "form-control");
			builder.AddAttribute(132, "type", "text");
			builder.AddAttribute(133, "disabled");
			builder.AddAttribute(134, "value", BindConverter.FormatValue(TagDetail.SourceTable));
			builder.AddAttribute(135, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => TagDetail.SourceTable = value, TagDetail.SourceTable));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		// Flags
		builder.OpenElement(136, "div");
		builder.AddAttribute(137, "class", "row mt-2");
		builder.OpenElement(138, "div");
		builder.AddAttribute(139, "class", "col offset-md-3 form-check mt-2");
		builder.OpenElement(140, "input");
		builder.AddAttribute(141, "class", "form-check-input");
		builder.AddAttribute(142, "type", "checkbox");
		builder.AddAttribute(143, "disabled", disabled);
		// The nullable bool is boxed to object so the object overload of AddAttribute is used; a
		// null or false value leaves the checkbox unchecked.
		builder.AddAttribute(144, "checked", (object)BindConverter.FormatValue(TagDetail.SiteSearchable));
		// Checkbox changes come back as bool and are stored through the bool? binder into
		// SiteSearchable.
		builder.AddAttribute(145, "onchange", EventCallback.Factory.CreateBinder(this, (bool? value) => TagDetail.SiteSearchable = value, TagDetail.SiteSearchable));
		builder.SetUpdatesAttributeName("checked");
		builder.CloseElement();
		builder.AddMarkupContent(146, "\n\t\t\t");
		builder.AddMarkupContent(147, "<label class=\"form-check-label\"> Site Searchable</label>");
		builder.CloseElement();
		builder.AddMarkupContent(148, "\n\t\t");
		builder.OpenElement(149, "div");
		builder.AddAttribute(150, "class", "col form-check mt-2");
		builder.OpenElement(151, "input");
		builder.AddAttribute(152, "class", "form-check-input");
		builder.AddAttribute(153, "type", "checkbox");
		builder.AddAttribute(154, "disabled", disabled);
		builder.AddAttribute(155, "checked", (object)BindConverter.FormatValue(TagDetail.Active));
		builder.AddAttribute(156, "onchange", EventCallback.Factory.CreateBinder(this, (bool? value) => TagDetail.Active = value, TagDetail.Active));
		builder.SetUpdatesAttributeName("checked");
		builder.CloseElement();
		builder.AddMarkupContent(157, "\n\t\t\t");
		builder.AddMarkupContent(158, "<label class=\"form-check-label\"> Active</label>");
		builder.CloseElement();
		builder.CloseElement();

		// Data query and last-edited-by details are display-only and shown only for existing tags.
		if (disabled)
		{
			builder.OpenElement(159, "div");
			builder.AddAttribute(160, "class", "row mt-2");
			builder.AddMarkupContent(161, "<div class=\"col-auto\"><h3>Data Query</h3></div>\n\t\t\t");
			builder.OpenElement(162, "div");
			builder.AddAttribute(163, "class", "col");
			builder.OpenElement(164, "input");
			builder.AddAttribute(165, "class", "form-control");
			builder.AddAttribute(166, "type", "text");
			builder.AddAttribute(167, "disabled");
			builder.AddAttribute(168, "value", BindConverter.FormatValue(TagDetail.DataSource));
			builder.AddAttribute(169, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => TagDetail.DataSource = value, TagDetail.DataSource));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(170, "\n\t\t");
			builder.OpenElement(171, "div");
			builder.AddAttribute(172, "class", "row mt-2");
			builder.AddMarkupContent(173, "<div class=\"col-auto\"><h3>Last Edited By</h3></div>\n\t\t\t");
			builder.OpenElement(174, "div");
			builder.AddAttribute(175, "class", "col");
			builder.OpenElement(176, "input");
			builder.AddAttribute(177, "class", "form-control");
			builder.AddAttribute(178, "type", "text");
			builder.AddAttribute(179, "disabled");
			builder.AddAttribute(180, "value", BindConverter.FormatValue(TagDetail.LastEditedBy));
			builder.AddAttribute(181, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => TagDetail.LastEditedBy = value, TagDetail.LastEditedBy));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		// Only a new tag (disabled false) gets a Save button; existing tags can only be viewed
		// here.
		if (!disabled)
		{
			builder.OpenElement(182, "div");
			builder.AddAttribute(183, "class", "col-auto");
			builder.OpenElement(184, "button");
			builder.AddAttribute(185, "type", "button");
			builder.AddAttribute(186, "class", "btn btn-primary float-end");
			// Creating the callback through EventCallback.Factory with this as receiver makes the
			// component re-render after SaveTag completes.
			builder.AddAttribute(187, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveTag));
			builder.AddContent(188, "Save Tag");
			builder.CloseElement();
			builder.CloseElement();
		}
	}
	#endregion


	#region Overrides
	protected override async Task OnInitializedAsync()
	{
		// Example: a tag with TagId 0 gives false and an editable form, TagId 5 gives true; a null
		// tag also gives false, though the render then draws nothing anyway.
		disabled = TagDetail != null && TagDetail.TagId > 0 ? true : false;
		// GetFromJsonAsync throws on a non-success HTTP status, which ends initialization before
		// the later lookups run. A response whose Success flag is false or whose Result is null
		// leaves the list empty and adds no blank entry.
		var channelResult = await httpClient.GetFromJsonAsync<ApiResponseResult<List<string>>>("/api/Tag/TagChannels");
		if (channelResult != null && channelResult.Success && channelResult.Result != null)
		{
			// A leading empty option lets the select show a tag with no channel as unset, so the
			// browser does not show the first channel while TagChannel is still null.
			channels.Add("");
			channels.AddRange(channelResult.Result);
		}
		// Runs only after the channel lookup has finished, since each request is awaited in turn;
		// classes get the same leading blank entry as channels.
		var classResult = await httpClient.GetFromJsonAsync<ApiResponseResult<List<string>>>("/api/Tag/TagClasses");
		if (classResult != null && classResult.Success && classResult.Result != null)
		{
			classes.Add("");
			classes.AddRange(classResult.Result);
		}
		// Last of the three sequential lookups; Blazor re-renders once OnInitializedAsync
		// completes, so all three selects show their options from then on.
		var typeResult = await httpClient.GetFromJsonAsync<ApiResponseResult<List<string>>>("/api/Tag/TagTypes");
		if (typeResult != null && typeResult.Success && typeResult.Result != null)
		{
			types.Add("");
			types.AddRange(typeResult.Result);
		}
	}
	#endregion


	#region Button Click Events

	/// <summary>
	/// Closes the modal with a cancelled result, so the caller receives no tag.
	/// </summary>
	private async Task Cancel()
	{
		await blazoredModal.CancelAsync();
	}

	/// <summary>
	/// Returns the very TagDetail instance the parent supplied, now holding the user's edits, as
	/// the data of an Ok result; no HTTP request is made here, so whatever handles the modal result
	/// must do the saving.
	/// </summary>
	private async Task SaveTag()
	{
		await blazoredModal.CloseAsync(ModalResult.Ok<TETag>(TagDetail));
	}
	#endregion
}
