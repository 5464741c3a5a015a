/*
 * Lets a shopper choose how the cart ships: a promotion or other fixed option, a prepaid method,
 * or a third-party shipper account. The choice is reported to the parent through OnEditCompleted
 * and FreightDescChanged. The component moves through three steps held in CurrentStep. Selecting
 * shows radio buttons, Editing shows the prepaid or third-party form, and Selected shows the
 * chosen option with an edit button. CartChangeHandler runs after the first render and whenever
 * the shared cart state raises its change event; it reloads the option list from AppState and
 * restores the choice saved on the cart header.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using TeltaZa.Client.Code;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Shared.Models.Addresses;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Orders;
using FluentValidation;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;
using TeltaZa.Shared.Models.Cart;

namespace TeltaZa.Client.Shared.Cart
{
#pragma warning disable CS8618 // Non-nullable field 'freightOptions' must contain a non-null value when exiting constructor. Consider declaring as nullable.

	/// <summary>
	/// Implements IAsyncDisposable so DisposeAsync can detach CartChangeHandler from the cart state
	/// event joined in OnInitializedAsync.
	/// </summary>
	public class FreightOptionComponent : ComponentBase, IAsyncDisposable
	{
		[Inject]
		private IToastService toastService { get; set; }

		[Inject]
		private HttpClient _httpClient { get; set; }

		[Inject]
		AppState _appState { get; set; }

		[Parameter]
		public string AddressClassification { get; set; }

		[Parameter]
		public string SelectedShipVia { get; set; } = string.Empty;

		[Parameter]
		public EventCallback<string> FreightDescChanged { get; set; }

		[Parameter]
		public string FreightDesc { get; set; } = string.Empty;

		/// <summary>
		/// SelectOption passes the current shipper account only for THIRDPARTY options and a fresh
		/// empty ShipAcct for every other type.
		/// </summary>
		[Parameter]
		public Action<FreightOptionRecord, ShipAcct> OnEditCompleted { get; set; }

		[Parameter]
		public bool Reload { get; set; }

		[CascadingParameter]
		public Blazored.Modal.Services.IModalService Modal { get; set; }

		/// <summary>
		/// Pairs of shipper code and display label. The code is what ShipAcct.Shipper holds and
		/// what is compared with FreightOptionRecord.Company; FDX and FEDEX both display as FEDEX.
		/// </summary>
		private readonly List<Tuple<string, string>> shipperOptions = new() { new Tuple<string, string>("FEDEX", "FEDEX"), new Tuple<string, string>("FDX", "FEDEX"), new Tuple<string, string>("UPS", "UPS"), new Tuple<string, string>("PUR", "Purolator") };

		private ShipAcct selectedShipAcct = new();

		private List<FreightOptionRecord> freightOptions = new();
		/// <summary>
		/// Third-party methods for the chosen shipper, ordered by SortOrder. Classification "U" or
		/// "P" lets every ShippingType through; any other value must equal the trimmed
		/// ShippingType. Example: classification "R" with shipper FDX keeps THIRDPARTY records
		/// whose Company is FEDEX and whose ShippingType is "R" after trimming.
		/// </summary>
		private List<FreightOptionRecord> filteredFreightOptions => freightOptions.Where(x => x.OptionType == "THIRDPARTY" && (new[] { "U", "P" }.Contains(AddressClassification) || x.ShippingType.Trim() == AddressClassification) && x.Company == (selectedShipAcct.Shipper == "FDX" ? "FEDEX" : selectedShipAcct.Shipper)).OrderBy(x => x.SortOrder).ToList();
		/// <summary>
		/// A shipper code is offered only if some THIRDPARTY record has exactly that Company, so
		/// the FDX entry appears only when a record carries "FDX" itself.
		/// </summary>
		private List<Tuple<string, string>> filteredThirdPartyShipperOptions => shipperOptions.Where(x => freightOptions.Any(f => f.OptionType == "THIRDPARTY" && f.Company == x.Item1)).Where(x => x.Item1 != "PUR" || _appState.CartState.CartHeader.ShipCountry == "CA").ToList(); // Purolator isn't going to be an option for US orders.
		public enum FreightStep { Selecting = 0, Editing = 1, Selected = 2 };

		public FreightOptionRecord selectedPrePayOption;
		/// <summary>
		/// Kept as a string because it is bound to a select element's value; ConfirmChoices parses
		/// it back to an int key.
		/// </summary>
		private string? selectedPrePayOptionKey = null;

		public FreightOptionRecord selectedThirdPartyOption;
		private string? selectedThirdPartyOptionKey = null;


		private FreightOptionRecord selectedFreightOption = new();

		/// <summary>
		/// Strings because they go straight into the maxlength attribute. An empty or unknown
		/// shipper falls back to 9.
		/// </summary>
		private string accountNumberMaxLength => selectedShipAcct.Shipper switch
		{
			"FDX" or "FEDEX" => "9",
			"UPS" => "6",
			"PUR" => "7",
			_ => "9"
		};

		private bool showZipCodeInput => selectedShipAcct.Shipper is "UPS" or "PUR";

		/// <summary>
		/// Any country other than US or CA renders an empty maxlength value.
		/// </summary>
		private string zipCodeMaxLength => selectedShipAcct.Country switch
		{
			"US" => "5",
			"CA" => "7",
			_ => ""
		};

		/// <summary>
		/// Drives the wait message and also stops CartChangeHandler from starting again while a
		/// reload is still running.
		/// </summary>
		private bool loading = false;
		private bool showPrePayOptions = false;
		private bool showThirdPartyOptions = false;
		private bool saveAccount = false;
		private FreightStep? _currentStep = null;
		public FreightStep? CurrentStep
		{
			get => _currentStep;
			set
			{
				// Selecting and Editing mark the cart as mid-edit in shared state; Selected and
				// null clear the flag.
				_appState.CartState.isFreightEditing = (value is FreightStep.Selecting or FreightStep.Editing);
				_currentStep = value;
			}
		}

		/// <summary>
		/// Sequence numbers are fixed literals so Blazor's diffing can match elements across
		/// renders. Loops reuse the same numbers for each item, and any new element needs numbers
		/// that don't clash.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// The wait text replaces the card only on the first load. During later reloads the old
			// list stays on screen.
			if (loading && freightOptions.Count < 1)
			{
				builder.AddMarkupContent(0, "<span>Please wait...</span>");
				return;
			}

			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "card");
			builder.AddMarkupContent(3, "<div class=\"card-header\"><h4>Freight Options</h4></div>");
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "card-body");
			builder.OpenElement(6, "div");

			if (CurrentStep == FreightStep.Selected)
			{
				builder.AddMarkupContent(7, "<span class=\"text-bold\">Selected Freight Option: </span>");
				builder.AddContent(8, selectedFreightOption?.Description);
				// Third-party choices add the shipper code, for example "Ground (UPS)".
				if (selectedFreightOption?.OptionType == "THIRDPARTY")
				{
					builder.AddContent(9, " (" + selectedShipAcct?.Shipper + ")");
				}
			}

			if (CurrentStep == FreightStep.Selecting)
			{
				builder.OpenElement(10, "div");

				if (freightOptions.Any(x => x.OptionType == "PROMOTION"))
				{
					// Each promotion is its own radio button. It is checked when its SAPShipVia
					// equals SelectedShipVia, and a click selects it at once without an Editing
					// step.
					foreach (FreightOptionRecord option in freightOptions.Where(x => x.OptionType == "PROMOTION").OrderBy(x => x.SortOrder))
					{
						string inputId = $"{option.FreightOptionKey}-freight";
						builder.OpenElement(11, "div");
						builder.OpenElement(12, "input");
						builder.AddAttribute(13, "id", inputId);
						builder.AddAttribute(14, "type", "radio");
						builder.AddAttribute(15, "name", "selectedFreightOption");
						builder.AddAttribute(16, "Value", option.FreightOptionKey);
						builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectOption(option)));
						builder.AddAttribute(18, "checked", SelectedShipVia == option.SAPShipVia);
						builder.CloseElement();
						builder.AddMarkupContent(19, " ");
						builder.OpenElement(20, "label");
						builder.AddAttribute(21, "for", inputId);
						builder.AddContent(22, option.Description);
						builder.CloseElement();
						builder.CloseElement();
					}
					// The divider is written only when at least one promotion was listed.
					builder.AddMarkupContent(23, "<div>- or -</div>");
				}

				if (freightOptions.Any(x => x.OptionType == "PREPAID"))
				{
					builder.OpenElement(24, "div");
					builder.OpenElement(25, "input");
					builder.AddAttribute(26, "id", "pre-pay-freight");
					builder.AddAttribute(27, "type", "radio");
					builder.AddAttribute(28, "name", "selectedFreightOption");
					builder.AddAttribute(29, "checked", showPrePayOptions);
					// Prepaid and third-party radios don't pick an option. They open the matching
					// form in the Editing step.
					builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPrePayOptions));
					builder.CloseElement();
					builder.AddMarkupContent(31, " ");
					builder.AddMarkupContent(32, "<label for=\"pre-pay-freight\">Pre-Paid Freight</label>");
					builder.CloseElement();
				}

				if (freightOptions.Any(x => x.OptionType == "THIRDPARTY"))
				{
					builder.OpenElement(33, "div");
					builder.OpenElement(34, "input");
					builder.AddAttribute(35, "id", "third-party-freight");
					builder.AddAttribute(36, "type", "radio");
					builder.AddAttribute(37, "name", "selectedFreightOption");
					builder.AddAttribute(38, "checked", showThirdPartyOptions);
					builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowThirdPartyOptions));
					builder.CloseElement();
					builder.AddMarkupContent(40, " ");
					builder.AddMarkupContent(41, "<label for=\"third-party-freight\">3rd Party Shipper Account</label>");
					builder.CloseElement();
				}

				if (freightOptions.Any(x => x.OptionType == "OTHER"))
				{
					foreach (FreightOptionRecord option in freightOptions.Where(x => x.OptionType == "OTHER").OrderBy(x => x.SortOrder))
					{
						builder.OpenElement(42, "div");
						builder.OpenElement(43, "input");
						builder.AddAttribute(44, "id", "other-freight");
						builder.AddAttribute(45, "type", "radio");
						builder.AddAttribute(46, "name", "selectedFreightOption");
						builder.AddAttribute(47, "Value", option.FreightOptionKey);
						builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectOption(option)));
						builder.AddAttribute(49, "checked", SelectedShipVia == option.SAPShipVia);
						builder.CloseElement();
						builder.AddMarkupContent(50, " ");
						builder.OpenElement(51, "label");
						builder.AddAttribute(52, "for", "other-freight");
						builder.AddContent(53, option.Description);
						builder.CloseElement();
						builder.CloseElement();
					}
				}

				builder.CloseElement();
			}

			if (CurrentStep == FreightStep.Editing)
			{
				builder.OpenElement(54, "div");

				if (showPrePayOptions)
				{
					builder.AddMarkupContent(55, "<div>Pre-Paid Freight Methods</div>");
					builder.OpenElement(56, "select");
					builder.AddAttribute(57, "class", "form-select");
					builder.AddAttribute(58, "value", BindConverter.FormatValue(selectedPrePayOptionKey));
					builder.AddAttribute(59, "onchange", EventCallback.Factory.CreateBinder(this, value => selectedPrePayOptionKey = value, selectedPrePayOptionKey));
					builder.SetUpdatesAttributeName("value");
					builder.OpenElement(60, "option");
					builder.AddAttribute(61, "value");
					builder.CloseElement();
					// Classification "U" lists every prepaid method; otherwise only methods whose
					// trimmed ShippingType matches. Unlike the third-party filter, "P" gets no
					// bypass here.
					foreach (FreightOptionRecord prePayOption in freightOptions.Where(x => x.OptionType == "PREPAID" && (AddressClassification == "U" || x.ShippingType.Trim() == AddressClassification)).OrderBy(x => x.SortOrder))
					{
						builder.OpenElement(62, "option");
						builder.AddAttribute(63, "value", prePayOption.FreightOptionKey);
						builder.AddAttribute(64, "selected", prePayOption.SAPShipVia == SelectedShipVia);
						builder.AddContent(65, prePayOption.Description);
						builder.CloseElement();
					}
					builder.CloseElement();
				}

				if (showThirdPartyOptions)
				{
					builder.OpenElement(66, "button");
					builder.AddAttribute(67, "class", "btn-cb-secondary mt-3");
					// The library modal can replace selectedShipAcct with a stored account,
					// including its id.
					builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenAccountLibrary));
					builder.AddMarkupContent(69, "<span class=\"bi bi-journal\"></span>Shipping Account Library");
					builder.CloseElement();
					builder.AddMarkupContent(70, " ");
					builder.AddMarkupContent(71, "<div class=\"mt-3\">Account #</div>");
					builder.OpenElement(72, "input");
					builder.AddAttribute(73, "type", "text");
					builder.AddAttribute(74, "class", "form-control");
					// The limit follows the currently chosen shipper, so it changes on the next
					// render after the Shipper select changes.
					builder.AddAttribute(75, "maxlength", accountNumberMaxLength);
					builder.AddAttribute(76, "value", BindConverter.FormatValue(selectedShipAcct.AccountNumber));
					builder.AddAttribute(77, "onchange", EventCallback.Factory.CreateBinder(this, value => selectedShipAcct.AccountNumber = value, selectedShipAcct.AccountNumber));
					builder.SetUpdatesAttributeName("value");
					builder.CloseElement();

					builder.AddMarkupContent(78, "<div>Billing Country</div>");
					builder.OpenElement(79, "select");
					builder.AddAttribute(80, "class", "form-select");
					builder.AddAttribute(81, "value", BindConverter.FormatValue(selectedShipAcct.Country));
					builder.AddAttribute(82, "onchange", EventCallback.Factory.CreateBinder(this, value => selectedShipAcct.Country = value, selectedShipAcct.Country));
					builder.SetUpdatesAttributeName("value");
					builder.OpenElement(83, "option");
					builder.AddAttribute(84, "value");
					builder.CloseElement();
					builder.OpenElement(86, "option");
					builder.AddAttribute(87, "value", "CA");
					builder.AddContent(88, "Canada");
					builder.CloseElement();
					builder.OpenElement(90, "option");
					builder.AddAttribute(91, "value", "US");
					builder.AddContent(92, "United States");
					builder.CloseElement();
					builder.CloseElement();

					// The postal code input appears only for UPS and Purolator.
					if (showZipCodeInput)
					{
						builder.AddMarkupContent(93, "<div>Billing Postal Code</div>");
						builder.OpenElement(94, "input");
						builder.AddAttribute(95, "type", "text");
						builder.AddAttribute(96, "class", "form-control");
						builder.AddAttribute(97, "maxlength", zipCodeMaxLength);
						builder.AddAttribute(98, "value", BindConverter.FormatValue(selectedShipAcct.Zip));
						builder.AddAttribute(99, "onchange", EventCallback.Factory.CreateBinder(this, value => selectedShipAcct.Zip = value, selectedShipAcct.Zip));
						builder.SetUpdatesAttributeName("value");
						builder.CloseElement();
					}

					builder.AddMarkupContent(100, "<div>Shipper</div>");
					builder.OpenElement(101, "select");
					builder.AddAttribute(102, "class", "form-select");
					builder.AddAttribute(103, "value", BindConverter.FormatValue(selectedShipAcct.Shipper));
					builder.AddAttribute(104, "onchange", EventCallback.Factory.CreateBinder(this, value => selectedShipAcct.Shipper = value, selectedShipAcct.Shipper));
					builder.SetUpdatesAttributeName("value");
					builder.OpenElement(105, "option");
					builder.AddAttribute(106, "value");
					builder.CloseElement();
					foreach (Tuple<string, string> shipper in filteredThirdPartyShipperOptions)
					{
						builder.OpenElement(107, "option");
						builder.AddAttribute(108, "value", shipper.Item1);
						builder.AddContent(109, shipper.Item2);
						builder.CloseElement();
					}
					builder.CloseElement();

					// The methods list depends on the shipper, so it stays hidden until a shipper
					// is picked.
					if (!string.IsNullOrEmpty(selectedShipAcct.Shipper))
					{
						builder.AddMarkupContent(110, "<div>Third-Party Freight Methods</div>");
						builder.OpenElement(111, "select");
						builder.AddAttribute(112, "class", "form-select");
						builder.AddAttribute(113, "value", BindConverter.FormatValue(selectedThirdPartyOptionKey));
						builder.AddAttribute(114, "onchange", EventCallback.Factory.CreateBinder(this, value => selectedThirdPartyOptionKey = value, selectedThirdPartyOptionKey));
						builder.SetUpdatesAttributeName("value");
						builder.OpenElement(115, "option");
						builder.AddAttribute(116, "value");
						builder.CloseElement();
						foreach (FreightOptionRecord thirdPartyOption in filteredFreightOptions)
						{
							builder.OpenElement(117, "option");
							builder.AddAttribute(118, "value", thirdPartyOption.FreightOptionKey);
							builder.AddAttribute(119, "selected", SelectedShipVia == thirdPartyOption.SAPShipVia);
							builder.AddContent(120, thirdPartyOption.Description);
							builder.CloseElement();
						}
						builder.CloseElement();
					}

					// The save checkbox is offered only for an account with id 0, one that has not
					// been stored yet.
					if (selectedShipAcct.ShipAcctId == 0)
					{
						builder.OpenElement(121, "div");
						builder.AddAttribute(122, "class", "checkbox mt-3 mb-2 cta");
						builder.OpenElement(123, "input");
						builder.AddAttribute(124, "type", "checkbox");
						builder.AddAttribute(125, "class", "form-check-input");
						builder.AddAttribute(126, "checked", BindConverter.FormatValue(saveAccount));
						builder.AddAttribute(127, "onchange", EventCallback.Factory.CreateBinder(this, value => saveAccount = value, saveAccount));
						builder.SetUpdatesAttributeName("checked");
						builder.CloseElement();
						builder.AddMarkupContent(128, " ");
						builder.AddMarkupContent(129, "<label class=\"form-check-label\">Save 3rd Party Account to Shipping Account Library</label>");
						builder.CloseElement();
					}
				}

				builder.CloseElement();
			}

			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(131, "div");
			builder.AddAttribute(132, "class", "card-footer");

			if (CurrentStep == FreightStep.Editing)
			{
				builder.OpenElement(133, "div");
				builder.AddAttribute(134, "class", "d-flex justify-content-between");
				builder.OpenElement(135, "button");
				builder.AddAttribute(136, "type", "button");
				builder.AddAttribute(137, "class", "btn-cb-secondary");
				// Back returns to the radio list without clearing the form values typed so far.
				builder.AddAttribute(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { CurrentStep = FreightStep.Selecting; }));
				builder.AddContent(139, "Back");
				builder.CloseElement();
				builder.AddMarkupContent(140, " ");
				builder.OpenElement(141, "button");
				builder.AddAttribute(142, "type", "button");
				builder.AddAttribute(143, "class", "btn-cb-primary");
				builder.AddAttribute(144, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmChoices));
				builder.AddContent(145, "Confirm");
				builder.CloseElement();
				builder.CloseElement();
			}

			if (CurrentStep == FreightStep.Selected)
			{
				builder.OpenElement(146, "div");
				builder.AddAttribute(147, "class", "d-flex justify-content-end");
				builder.OpenElement(148, "button");
				builder.AddAttribute(149, "type", "button");
				builder.AddAttribute(150, "class", "btn-cb-primary");
				builder.AddAttribute(151, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EditShippingHandler));
				builder.AddContent(152, "Edit Shipping");
				builder.CloseElement();
				builder.CloseElement();
			}

			builder.CloseElement();
			builder.CloseElement();
		}

		public async Task EditShippingHandler()
		{
			// The reload ends by setting Selected or Selecting, so Selecting is set afterwards to
			// always reopen the radio list.
			await CartChangeHandler();
			CurrentStep = FreightStep.Selecting;
		}

		protected override async Task OnInitializedAsync()
		{
			selectedPrePayOption = null;
			selectedThirdPartyOption = null;

			// The handler stays subscribed until DisposeAsync removes it.
			_appState.CartState.OnCartStateChangedAsync += CartChangeHandler;
		}

		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			if (firstRender)
			{
				// Loading waits until after the first render, so the component has already drawn
				// once before CartChangeHandler calls StateHasChanged.
				await CartChangeHandler();
			}
		}

		protected override async Task OnParametersSetAsync()
		{
		}

		public async Task<bool> SetShareShip()
		{
			bool result = false;
			// Picks the first option whose SAPShipVia is "VG" and returns true. If none exists, it
			// shows an error and returns false, leaving the step unchanged.
			FreightOptionRecord freightOption = freightOptions.FirstOrDefault(x => x.SAPShipVia == "VG");
			if (freightOption != null)
			{
				selectedFreightOption = freightOption;
				SelectedShipVia = freightOption.SAPShipVia;
				OnEditCompleted?.Invoke(selectedFreightOption, selectedShipAcct);
				CurrentStep = FreightStep.Selected;
				result = true;
			}
			else
			{
				toastService.ShowError("This option is not available");
			}
			return result;
		}

		public async Task SelectOption(FreightOptionRecord option)
		{
			if (CurrentStep == FreightStep.Selecting || (CurrentStep == FreightStep.Editing && showPrePayOptions))
				selectedFreightOption = new FreightOptionRecord();

			// The option is stored and SelectedShipVia is updated before SetFreightDesc runs,
			// because the description is built from selectedFreightOption.
			selectedFreightOption = option;
			SelectedShipVia = option.SAPShipVia;
			await SetFreightDesc();
			OnEditCompleted?.Invoke(selectedFreightOption, option.OptionType == "THIRDPARTY" ? selectedShipAcct : new ShipAcct());
			CurrentStep = FreightStep.Selected;
		}

		public async Task ConfirmChoices()
		{
			// The third-party path checks, in order: a method chosen, a numeric key, a key found
			// in the list, and a valid account. Each failure shows a toast and stops before
			// anything is selected.
			if (showThirdPartyOptions)
			{
				if (selectedThirdPartyOptionKey == null)
				{
					toastService.ShowError("Please select a third-party freight method.");
					return;
				}

				if (!int.TryParse(selectedThirdPartyOptionKey, out int optionKey))
				{
					toastService.ShowError("Please select a valid third-party freight method.");
					return;
				}

				selectedThirdPartyOption = freightOptions.FirstOrDefault(x => x.FreightOptionKey == optionKey);

				if (selectedThirdPartyOption == null)
				{
					toastService.ShowError("Please select a third-party freight method.");
					return;
				}

				// Validation uses FluentValidation's ShipAcctValidator against the account fields
				// entered in the form.
				var validationResult = await new ShipAcctValidator().ValidateAsync(selectedShipAcct);

				if (!validationResult.IsValid)
				{
					// The return inside the lambda ends only that one call, so every validation
					// error gets its own toast; the return after the loop stops confirmation.
					validationResult.Errors.ForEach(err =>
					{
						toastService.ShowError(err.ErrorMessage);
						return;
					});
					return;
				}

				if (saveAccount)
				{
					// An account that already has an id is updated with PUT; otherwise it is
					// created with POST. A response that is not a success does not stop the
					// selection below.
					HttpResponseMessage apiResponse = selectedShipAcct.ShipAcctId > 0 ? await _httpClient.PutAsJsonAsync("/api/ShipAccount", selectedShipAcct) : await _httpClient.PostAsJsonAsync("/api/ShipAccount", selectedShipAcct);

					if (apiResponse.IsSuccessStatusCode)
					{
						var result = await apiResponse.Content.ReadFromJsonAsync<ApiResponseResult<decimal>>();
						// Only a newly created account takes the id returned by the API. That id
						// then hides the save checkbox.
						if (selectedShipAcct.ShipAcctId == 0 && result != null && result.Success)
						{
							selectedShipAcct.ShipAcctId = result.Result;
						}
					}
				}

				// SelectOption sends the account to OnEditCompleted and moves the step to
				// Selected.
				await SelectOption(selectedThirdPartyOption);
			}

			if (showPrePayOptions)
			{
				if (selectedPrePayOptionKey == null)
				{
					toastService.ShowError("Please select a prepaid freight option.");
					return;
				}

				if (!int.TryParse(selectedPrePayOptionKey, out int optionKey))
				{
					toastService.ShowError("Please select a prepaid freight option.");
					return;
				}

				selectedPrePayOption = freightOptions.FirstOrDefault(x => x.FreightOptionKey == optionKey);

				if (selectedPrePayOption == null)
				{
					toastService.ShowError("Please select a prepaid freight option.");
					return;
				}

				await SelectOption(selectedPrePayOption);
			}
		}

		public async Task CartChangeHandler()
		{
			// The cart state's freight options are refreshed first, so everything below reads the
			// new list.
			await _appState.CartState.SetCartFreightOptions();

			// Runs only when an address classification is known and no reload is already in
			// progress; otherwise the else branch shows an error toast.
			if (!string.IsNullOrEmpty(AddressClassification) && !loading)
			{
				loading = true;
				showThirdPartyOptions = false;
				showPrePayOptions = false;
				// Renders once now so the wait message can appear before the work below.
				StateHasChanged();

				// The previous account is kept so it can be reused if the cart header still names
				// the same account.
				var tempShipAcct = selectedShipAcct;
				selectedShipAcct = new();
				selectedPrePayOptionKey = null;
				selectedThirdPartyOptionKey = null;
				// Selected is the default. It is lowered to Selecting below when no saved option
				// is found or the option list has grown.
				CurrentStep = FreightStep.Selected;
				ExtranetCartHeader? header = _appState.CartState.CartHeader;
				if (header != null)
				{
					// A copy of the old list is taken before freightOptions is replaced at the
					// end, so the two lists can be compared.
					var savedFreightOptions = freightOptions.ToList();
					var siteFreightOptions = _appState.CartState.FreightOptions;
					// With an empty site list, nothing below runs: the step stays Selected and
					// freightOptions keeps its old contents.
					if (siteFreightOptions.Count > 0)
					{
						// Looks up the header's saved option by key first, then falls back to
						// matching the ShipVia code.
						FreightOptionRecord? option = siteFreightOptions.Where(x => x.FreightOptionKey == header.FreightOptionKey).FirstOrDefault();
						if (option == null)
						{
							option = siteFreightOptions.Where(x => x.SAPShipVia == header.ShipViaCode).FirstOrDefault();
						}

						if (!string.IsNullOrEmpty(header.ThirdPartyAccountNumber))
						{
							// The header stores the account as "Shipper#Account&Zip". For example
							// "UPS#123456&90210" matches a previous account with Shipper UPS,
							// AccountNumber 123456 and Zip 90210, so that object is kept.
							string cartThirdPartyAcct = $"{tempShipAcct.Shipper}#{tempShipAcct.AccountNumber}&{tempShipAcct.Zip}";
							showThirdPartyOptions = true;
							if (cartThirdPartyAcct == header.ThirdPartyAccountNumber)
							{
								selectedShipAcct = tempShipAcct;
							}
							else
							{
								// Rebuilds the account from the header string: the text before "#"
								// is the shipper, and the rest splits at "&" into account number
								// and postal code.
								selectedShipAcct.Shipper = header.ThirdPartyAccountNumber.ToString().Split("#")[0];
								selectedShipAcct.AccountNumber = header.ThirdPartyAccountNumber.ToString().Split("#")[1].Split("&")[0];
								selectedShipAcct.Zip = header.ThirdPartyAccountNumber.ToString().Split("#")[1].Split("&")[1];
								selectedShipAcct.Country = header.BillingCountry;
							}
							// Maps FDX to FEDEX so the code matches the Shipper select values and
							// the Company filter.
							if (selectedShipAcct.Shipper == "FDX") // backwards translation from TSSHIP.DBF
							{
								selectedShipAcct.Shipper = "FEDEX";
							}
						}

						// With no saved option, the choice and account are cleared and the shopper
						// must pick again.
						if (option == null)
						{
							selectedFreightOption = new();
							selectedShipAcct = new();
							CurrentStep = FreightStep.Selecting;
						}

						if (option != null && option.OptionType == "PREPAID")
						{
							showPrePayOptions = true;
							selectedPrePayOption = option;
							selectedPrePayOptionKey = option.FreightOptionKey.ToString();
						}

						if (option != null && option.OptionType == "THIRDPARTY")
						{
							showThirdPartyOptions = true;
							selectedThirdPartyOption = option;
							selectedThirdPartyOptionKey = option.FreightOptionKey.ToString();
						}

                        if (option != null && savedFreightOptions.Count > 0)
                        {
							// The comparison uses FreightOptionRecord's own equality. Example: old
							// {A,B} and new {A,B,C} are not equal and C is new, so the step goes
							// back to Selecting. Old {A,B,C} and new {A,B} are not equal, but
							// nothing is new, so the step stays Selected.
							bool isNotChanged = new HashSet<FreightOptionRecord>(savedFreightOptions).SetEquals(siteFreightOptions);
							bool isCalculated = !new HashSet<FreightOptionRecord>(siteFreightOptions).IsSubsetOf(savedFreightOptions);

							if (!isNotChanged && isCalculated)
							{
                                CurrentStep = FreightStep.Selecting;
                            }
                        }

						if (option != null)
						{
							selectedFreightOption = option;
							await SetFreightDesc();
						}

						// An empty string, not null, when nothing was found, so the radio checks
						// compare against an empty value.
						SelectedShipVia = option?.SAPShipVia ?? string.Empty;
						// The list is replaced last, after the comparison with the saved copy.
						freightOptions = siteFreightOptions.ToList();
					}
				}
				loading = false;
				StateHasChanged();
			}
			else
			{
				// The error also appears when a reload is requested while another is still
				// running.
				toastService.ShowError("An error has occurred. Please try again.");
			}

			// Writes the chosen key and ShipVia code to the browser console.
			Console.WriteLine($"{selectedFreightOption?.FreightOptionKey} - {selectedFreightOption?.SAPShipVia}");
		}

		/// <summary>
		/// Opening one form hides the other, so ConfirmChoices follows only the path just opened.
		/// </summary>
		private void ShowPrePayOptions()
		{
			showThirdPartyOptions = false;
			showPrePayOptions = true;
			CurrentStep = FreightStep.Editing;
		}

		private void ShowThirdPartyOptions()
		{
			showPrePayOptions = false;
			showThirdPartyOptions = true;
			CurrentStep = FreightStep.Editing;
			StateHasChanged();
		}

		private async Task SetFreightOption(ChangeEventArgs e)
		{
			// A missing or non-numeric value parses as 0 and is ignored.
			int.TryParse(e.Value?.ToString(), out int val);
			if (val > 0)
			{
				FreightOptionRecord option = freightOptions.Where(x => x.FreightOptionKey == val).FirstOrDefault() ?? new FreightOptionRecord();
				if (option != null)
				{
					await SelectOption(option);
				}
			}
		}

		private async Task OpenAccountLibrary()
		{
			var modalOptions = new ModalOptions()
			{
				Size = ModalSize.Custom,
				SizeCustomClass = "modal-thirty-three",
				HideHeader = true,
				HideCloseButton = true
			};
			// Waits for the ShipAcctComponent modal to close. The modal has no header and no close
			// button, so it ends through its own result.
			ModalResult modalResult = await Modal.Show<ShipAcctComponent>("", modalOptions).Result;
			if (!modalResult.Cancelled)
			{
				// A confirmed result without data becomes an empty account.
				ShipAcct shipAcct = (ShipAcct)(modalResult.Data ?? new ShipAcct());
				if (shipAcct.Shipper == "FDX") // backwards translation from TSSHIP.DBF
				{
					shipAcct.Shipper = "FEDEX";
				}

				selectedShipAcct = shipAcct;
			}
		}

		private async Task SetFreightDesc()
		{
			// Example: a third-party option described "Ground" with shipper UPS gives "Ground
			// UPS". Other option types get a trailing space, as in "Ground ".
			FreightDesc = selectedFreightOption?.Description + " " + (selectedFreightOption?.OptionType == "THIRDPARTY" ? selectedShipAcct.Shipper : string.Empty);
			// FreightDesc and FreightDescChanged form a Blazor two-way binding pair, so the parent
			// receives the new text.
			await FreightDescChanged.InvokeAsync(FreightDesc);
		}

		async ValueTask IAsyncDisposable.DisposeAsync()
		{
			// Detaches the handler so a disposed component no longer reacts to cart changes.
			_appState.CartState.OnCartStateChangedAsync -= CartChangeHandler;
		}
	}
}
