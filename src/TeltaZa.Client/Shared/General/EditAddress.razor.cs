/*
 * Renders an editable address card and turns each edit into a checked, submitted address. The
 * country list is loaded once on start, and the state list follows the chosen country. Enter,
 * focus leaving the card, a parent re-render or the Save button all lead to SubmitChanges. When
 * the AddressValidation feature is on, SubmitChanges has ValidateAddress post US or PR addresses
 * to the server and, for non-valid replies, lets the user pick a candidate in a modal. The result
 * then goes either to /api/Address or straight to OnEditCompleted. uneditedAddress and processing
 * are shared by all these paths: the first is the baseline for change detection, and the second
 * blocks automatic resubmission while a submit runs.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using TeltaZa.Client.Code;
using TeltaZa.Shared.Models.Addresses;
using TeltaZa.Shared.Models.General;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.FeatureManagement;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Blazored.Toast.Services;

namespace TeltaZa.Client.Shared.General;

public class EditAddressComponent : ComponentBase
{
    [Parameter]
    public Address Addy { get; set; } = new();

    [Parameter]
    public bool ShowSave { get; set; } = true;

    [Parameter]
    public bool Lock { get; set; }

    [Parameter]
    public string cssClass { get; set; } = "property-row";

    [CascadingParameter]
    public IModalService Modal { get; set; }

    [Parameter]
    public Action<Address>? OnEditCompleted { get; set; }

    [Parameter]
    public Action? OnCanceled { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Inject]
    private IFeatureManager _featureManager { get; set; }

    [Inject]
    private Blazored.Toast.Services.IToastService toastService { get; set; }

    [Inject]
    private HttpClient httpClient { get; set; }

    [Inject]
    AppState _appState { get; set; }

    /// <summary>
    /// Empty until OnInitializedAsync finishes, so the first render offers only the blank country
    /// option.
    /// </summary>
    private List<Country> countries = new();

    /// <summary>
    /// Found by exact CountryName match on Addy.Country; with the added PR entry, Country "PR"
    /// yields the single "Puerto Rico" state, and an unknown country yields an empty list.
    /// </summary>
    private List<State> states => countries?.Where(x => x.CountryName == Addy.Country)?.FirstOrDefault()?.States ?? new List<State>();

    /// <summary>
    /// Rebuilt for each OK validation reply and handed to the suggestions modal as AddySuggestions.
    /// </summary>
    private List<Candidate> addressCandidates = new List<Candidate>(); 

    /// <summary>
    /// The outer card div, passed to the JS functions isChildFocused and isElementVisible.
    /// </summary>
    private ElementReference EntryReference;

    /// <summary>
    /// True while SubmitChanges runs, so focus-out and parameter updates do not start a second
    /// submit.
    /// </summary>
    private bool processing;

    /// <summary>
    /// Holds the name-free text of the last submitted address; because ToNoNameString is used, name
    /// edits alone never count as a change.
    /// </summary>
    private string uneditedAddress = string.Empty;

    private bool initialized;

    /// <summary>
    /// Only these Country values go to the validation service; any other country is marked verified
    /// with classification "U".
    /// </summary>
    private string[] addressValidationCountries = new[] { "US", "PR" };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card m-auto " + cssClass);
        // Key-up and focus-out are attached to the container, so they catch events bubbling from
        // every field inside it.
        builder.AddAttribute(2, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, Enter));
        builder.AddAttribute(3, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, FocusOut));
        builder.AddElementReferenceCapture(4, value => EntryReference = value);

        if (ShowSave)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-header");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "text-end");

            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitChanges));
            builder.AddAttribute(11, "class", "btn-cb-primary btn-sm");
            builder.AddContent(12, "Save");
            builder.CloseElement();

            builder.AddMarkupContent(13, "\n");

            builder.OpenElement(14, "button");
            // Cancel only notifies the parent; edits already bound into Addy are not undone.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCanceled?.Invoke()));
            builder.AddAttribute(16, "type", "button");
            builder.AddAttribute(17, "class", "btn-cb-secondary btn-sm");
            builder.AddContent(18, "Cancel");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "card-body");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "row");

        // name
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "col-12");
        builder.AddMarkupContent(25, "<label>Name</label>\n");

        builder.OpenElement(26, "input");
        builder.AddAttribute(27, "class", "form-control");
        builder.AddAttribute(28, "type", "text");
        // Name, address and city fields allow 35 characters; the zip field allows 10, enough for
        // "12345-6789".
        builder.AddAttribute(29, "maxlength", "35");
        builder.AddAttribute(30, "disabled", Lock);
        builder.AddAttribute(31, "value", BindConverter.FormatValue(Addy.NameOne));
        // The binder writes the field into Addy when the browser raises change, not on every
        // keystroke.
        builder.AddAttribute(32, "onchange", EventCallback.Factory.CreateBinder(this, value => Addy.NameOne = value, Addy.NameOne));
        // Marks value as the attribute the binder updates, so the renderer keeps the DOM value and
        // Addy in step.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();

        builder.AddMarkupContent(33, "\n");

        builder.OpenElement(34, "input");
        builder.AddAttribute(35, "class", "form-control");
        builder.AddAttribute(36, "type", "text");
        builder.AddAttribute(37, "maxlength", "35");
        builder.AddAttribute(38, "disabled", Lock);
        builder.AddAttribute(39, "value", BindConverter.FormatValue(Addy.NameTwo));
        builder.AddAttribute(40, "onchange", EventCallback.Factory.CreateBinder(this, value => Addy.NameTwo = value, Addy.NameTwo));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(41, "\n");

        // address lines
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "col-12");
        builder.AddMarkupContent(44, "<label>Address</label>\n");

        builder.OpenElement(45, "input");
        builder.AddAttribute(46, "class", "form-control");
        builder.AddAttribute(47, "type", "text");
        builder.AddAttribute(48, "maxlength", "35");
        builder.AddAttribute(49, "disabled", Lock);
        builder.AddAttribute(50, "value", BindConverter.FormatValue(Addy.AddressOne));
        builder.AddAttribute(51, "onchange", EventCallback.Factory.CreateBinder(this, value => Addy.AddressOne = value, Addy.AddressOne));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();

        builder.AddMarkupContent(52, "\n");

        builder.OpenElement(53, "input");
        builder.AddAttribute(54, "class", "form-control");
        builder.AddAttribute(55, "type", "text");
        builder.AddAttribute(56, "maxlength", "35");
        builder.AddAttribute(57, "disabled", Lock);
        builder.AddAttribute(58, "value", BindConverter.FormatValue(Addy.AddressTwo));
        builder.AddAttribute(59, "onchange", EventCallback.Factory.CreateBinder(this, value => Addy.AddressTwo = value, Addy.AddressTwo));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(60, "\n");

        // city
        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "col-12");
        builder.AddMarkupContent(63, "<label>City</label>\n");

        builder.OpenElement(64, "input");
        builder.AddAttribute(65, "class", "form-control");
        builder.AddAttribute(66, "type", "text");
        builder.AddAttribute(67, "maxlength", "35");
        builder.AddAttribute(68, "disabled", Lock);
        builder.AddAttribute(69, "value", BindConverter.FormatValue(Addy.City));
        builder.AddAttribute(70, "onchange", EventCallback.Factory.CreateBinder(this, value => Addy.City = value, Addy.City));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(71, "\n");

        // state
        builder.OpenElement(72, "div");
        builder.AddAttribute(73, "class", "col-5");
        builder.AddMarkupContent(74, "<label>State/Province</label>\n");

        builder.OpenElement(75, "select");
        builder.AddAttribute(76, "class", "form-select");
        builder.AddAttribute(77, "disabled", Lock);
        builder.AddAttribute(78, "value", BindConverter.FormatValue(Addy.State));
        // The state select binds on input, so the choice is stored as soon as it is made.
        builder.AddAttribute(79, "oninput", EventCallback.Factory.CreateBinder(this, value => Addy.State = value, Addy.State));
        builder.SetUpdatesAttributeName("value");

        builder.OpenElement(80, "option");
        // The blank option lets State show as empty, which is what OnCountryChange sets.
        builder.AddAttribute(81, "value");
        builder.CloseElement();

        // Each option reuses sequence numbers 82 to 84; the values come from the states list for
        // the current country.
        foreach (var state in states)
        {
            builder.OpenElement(82, "option");
            builder.AddAttribute(83, "value", state.Value);
            builder.AddContent(84, state.Value);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(85, "\n");

        // zip
        builder.OpenElement(86, "div");
        builder.AddAttribute(87, "class", "col-7");
        builder.AddMarkupContent(88, "<label>Zip/Postal Code</label>\n");

        builder.OpenElement(89, "input");
        builder.AddAttribute(90, "class", "form-control");
        builder.AddAttribute(91, "type", "text");
        builder.AddAttribute(92, "maxlength", "10");
        builder.AddAttribute(93, "disabled", Lock);
        builder.AddAttribute(94, "value", BindConverter.FormatValue(Addy.Zip));
        builder.AddAttribute(95, "onchange", EventCallback.Factory.CreateBinder(this, value => Addy.Zip = value, Addy.Zip));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(96, "\n");

        // country
        builder.OpenElement(97, "div");
        builder.AddAttribute(98, "class", "col-12");
        builder.AddMarkupContent(99, "<label>Country</label>\n");

        builder.OpenElement(100, "select");
        builder.AddAttribute(101, "class", "form-select");
        // The browser raises input before change, so the binder stores the new Country first and
        // OnCountryChange then clears State, which keeps a state from the old country from
        // surviving.
        builder.AddAttribute(102, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnCountryChange));
        builder.AddAttribute(103, "disabled", Lock);
        builder.AddAttribute(104, "value", BindConverter.FormatValue(Addy.Country));
        builder.AddAttribute(105, "oninput", EventCallback.Factory.CreateBinder(this, value => Addy.Country = value, Addy.Country));
        builder.SetUpdatesAttributeName("value");

        builder.OpenElement(106, "option");
        builder.AddAttribute(107, "value");
        builder.CloseElement();

        foreach (var country in countries)
        {
            builder.OpenElement(108, "option");
            builder.AddAttribute(109, "value", country.CountryName);
            builder.AddContent(110, country.CountryName);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // A null body becomes an empty list, so the later loops and lookups never see null.
        countries = await httpClient.GetFromJsonAsync<List<Country>>("locations.json") ?? new List<Country>();
      
        // PR is added as its own country only when the cart allows it and locations.json does not
        // already list it.
        if(_appState.CartState.isPRAddressAllowed)
        {
            if(!countries.Any(x => x.CountryName == "PR"))
            {
                countries.Add(new Country{ 
                    CountryName = "PR",
                    States = new List<State>{ 
                        new State { Name = "Puerto Rico", Value = "PR" }
                    }
                }); 
            }
        }

        // Defaults to "US", which fills the state list and makes the address eligible for
        // validation.
        Addy.Country = string.IsNullOrEmpty(Addy.Country) ? "US" : Addy.Country;
    }

    /// <summary>
    /// Runs on each parent re-render. The first call only records the baseline. Later calls
    /// auto-submit in no-save mode when focus is outside the card, no submit is running, and the
    /// address is not empty.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (!initialized)
        {
            if (string.IsNullOrEmpty(uneditedAddress))
            {
                uneditedAddress = Addy.ToNoNameString();
            }

            initialized = true;
        }
        else
        {
            if (!await CheckFocus() && ShowSave == false && !processing)
            {
                // && binds tighter than ||, so this reads (baseline set and changed) or
                // unverified; an unchanged but unverified address is still submitted.
                if (!string.IsNullOrEmpty(uneditedAddress) && CheckChanged() || !Addy.Verified)
                {
                    if (!Addy.IsNullOrEmpty())
                    {
                        // The baseline is updated before submitting, so a re-render during the
                        // submit sees no change.
                        uneditedAddress = Addy.ToNoNameString();

                        await SubmitChanges();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The comparison ignores case, so "main st" and "Main St" count as unchanged.
    /// </summary>
    public bool CheckChanged()
    {
        return !string.Equals(Addy.ToNoNameString(), uneditedAddress, StringComparison.OrdinalIgnoreCase);
    }

    private void OnCountryChange()
    {
        Addy.State = string.Empty;
    }

    /// <summary>
    /// Every key up, not only Enter, clears IsSAPAddress and sets IsDrop. Enter always submits;
    /// NumpadEnter submits only when CheckChanged reports an edit.
    /// </summary>
    private async Task Enter(KeyboardEventArgs e)
    {
        Addy.IsSAPAddress = false;
        Addy.IsDrop = true;
        
        // submit on enter, or on numpad enter if changes have been made
        if (e.Code == "Enter" || (e.Code == "NumpadEnter" && CheckChanged()))
        {
            await SubmitChanges();
        }
    }

    private async Task FocusOut(FocusEventArgs args)
    {
        // focusout also fires when focus moves between fields, so CheckFocus asks the page whether
        // focus is still inside the card before submitting.
        if (!ShowSave)
        {
            if (!(await CheckFocus()) && !Addy.IsNullOrEmpty() && !processing)
            {
                if (!string.IsNullOrEmpty(uneditedAddress) && CheckChanged() || !Addy.Verified)
                {
                    SubmitChanges();
                }
            }
        }
    }

    /// <summary>
    /// Asks the JS function isChildFocused whether focus lies inside the captured card element.
    /// </summary>
    private async Task<bool> CheckFocus()
    {
        return await JSRuntime.InvokeAsync<bool>("isChildFocused", EntryReference);
    }

    /// <summary>
    /// Clears Verified, validates when the feature flag, visibility and country allow, then saves
    /// or completes the edit. processing guards the whole sequence.
    /// </summary>
    public async Task SubmitChanges()
    {
        Addy.Verified = false;
        processing = true;

        var isAddressValidation = await _featureManager.IsEnabledAsync("AddressValidation");

        if (isAddressValidation)
        {
            // When the card is hidden, a US or PR address skips validation, and the next block
            // doesn't apply either, so it stays unverified.
            var isAddressVisable = await JSRuntime.InvokeAsync<bool>("isElementVisible", EntryReference);

            if (!Addy.Verified && isAddressVisable && addressValidationCountries.Contains(Addy.Country))
            {
                Addy = await ValidateAddress(Addy);
            }
        }

        // With the flag off, or for a country outside the validation list, the address is accepted
        // as verified with classification "U".
        if (!isAddressValidation || !addressValidationCountries.Contains(Addy.Country))
        {
            Addy.Verified = true;
            Addy.Classification = "U";
        }

        // ShowSave chooses between the server save and a direct handoff to OnEditCompleted.
        if (ShowSave)
        {
            await SaveAddress(Addy);
        }
        else
        {
            CompleteEdit(Addy);
        }

        processing = false;
    }

    /// <summary>
    /// Builds an AddressKey, posts it to ValidateAddy and reads the reply. It returns the same
    /// object when verified, a chosen candidate, or a blank Address when a PR address is not
    /// allowed.
    /// </summary>
    public async Task<Address> ValidateAddress(Address UnValidatedAddress)
    {
        try
        {

            // The blank Address returned here replaces Addy in SubmitChanges.
            if(!_appState.CartState.isPRAddressAllowed && UnValidatedAddress.Country == "PR")
            {
                toastService.ShowError("Please enter a US shipping address.");
                return new Address();
            }

            // Zip split example: "12345-6789" gives primary "12345" and extended "6789", since
            // Substring(6) skips the dash at index 5. "1234" gives primary "1234" and an empty
            // extended part. Region joins the trimmed city, state and zip with spaces.
            var addressKey = new AddressKey
            {
                AddressLine = new List<string> { UnValidatedAddress.AddressOne, UnValidatedAddress.AddressTwo },
                PoliticalDivision1 = UnValidatedAddress.State ?? string.Empty,
                PoliticalDivision2 = UnValidatedAddress.City ?? string.Empty,
                PostcodePrimaryLow = (UnValidatedAddress.Zip?.Length > 4 ? UnValidatedAddress.Zip.Substring(0, 5) : UnValidatedAddress.Zip) ?? string.Empty,
                PostcodeExtendedLow = UnValidatedAddress.Zip?.Length > 5 ? UnValidatedAddress.Zip.Substring(6): string.Empty,
                Region = $"{UnValidatedAddress.City?.Trim()} {UnValidatedAddress.State?.Trim()} {UnValidatedAddress.Zip?.Trim()}",
                CountryCode = UnValidatedAddress.Country ?? string.Empty
            };

            var response = await httpClient.PostAsJsonAsync<AddressKey>("/apis/cart/ValidateAddy", addressKey);

            if(response.StatusCode == HttpStatusCode.OK)
            {
                addressCandidates = new List<Candidate>();

                var validationResult = await response.Content.ReadFromJsonAsync<AddressValidationResponse>();

                // Only code "1" counts as a successful reply; any other code, or a null body, goes
                // to the else branch.
                if (validationResult?.XAVResponse.Response.ResponseStatus.Code == "1")
                {
                    if (validationResult.XAVResponse.Response.ResponseStatus.AddressStatus != AddressStatus.Valid)
                    {
                        // A candidate marked by this BuildingName text is placed first;
                        // ShowCandidates treats it as "keep the typed address", with Description
                        // "U".
                        addressCandidates.Add(new Candidate
                        {
                            AddressKeyFormat = new AddressKey
                            {
                                BuildingName = $"Confirm and Use Original Address",
                                AddressLine = addressKey.AddressLine,
                                PoliticalDivision1 = addressKey.PoliticalDivision1,
                                PoliticalDivision2 = addressKey.PoliticalDivision2,
                                PostcodePrimaryLow = addressKey.PostcodePrimaryLow,
                                PostcodeExtendedLow = addressKey.PostcodeExtendedLow,
                                CountryCode = addressKey.CountryCode,
                                Region = addressKey.Region
                            },
                            AddressClassification = new AddressClassification { Code = "0", Description = "U" }
                        });
                        if (validationResult.XAVResponse.Candidate?.Count > 0)
                        {
                            addressCandidates.AddRange(validationResult.XAVResponse.Candidate);
                        }
                    }
                    else // Address if valid, use it as-is.
                    {
                        UnValidatedAddress.Verified = true;
                        // A "PO BOX" anywhere in the address text forces classification "P".
                        // Otherwise the first letter of the service's classification description
                        // is used.
                        if(UnValidatedAddress.ToString().Contains("PO BOX", StringComparison.CurrentCultureIgnoreCase))
                        {
                            UnValidatedAddress.Classification = "P";
                        }
                        else
                        { 
                            UnValidatedAddress.Classification = validationResult.XAVResponse.AddressClassification.Description.Substring(0, 1);
                        }                       
                    }
                }
                else
                {
                    // A failed validation does not block the user: the address is accepted as
                    // verified with classification "U" and the reply is logged.
                    UnValidatedAddress.Verified = true;
                    UnValidatedAddress.Classification = "U";
                    var error = JsonSerializer.Serialize(validationResult);
                    Console.WriteLine("Address verification failed: " + error);
                }
            }
            else
            {
                UnValidatedAddress.Verified = true;
                UnValidatedAddress.Classification = "U";
                Console.WriteLine("Address verification failed: " + response.StatusCode.ToString());
            }

            // When PR is not allowed, every candidate with state PR is dropped. When it is
            // allowed, such candidates get country PR, matching the PR entry added in
            // OnInitializedAsync.
            if(addressCandidates.Count > 0)
            {
                if(!_appState.CartState.isPRAddressAllowed)
                {
                    addressCandidates = addressCandidates.Where(x => x.AddressKeyFormat.PoliticalDivision1 != "PR").ToList();
                } 
                else 
                {
                    addressCandidates = addressCandidates.Select(x => {
                            x.AddressKeyFormat.CountryCode = x.AddressKeyFormat.PoliticalDivision1 == "PR" ? "PR" : x.AddressKeyFormat.CountryCode;
                            return x;
                    }).ToList();
                }

                // If filtering removed every candidate, an error is shown and a blank Address is
                // returned.
                if(addressCandidates.Count > 0)
                {
                    UnValidatedAddress = await ShowCandidates(Addy);
                }
                else
                {
                    toastService.ShowError("Please enter a US shipping address.");
                    return new Address();
                }
            } 
        }
        catch (Exception ex)
        {
            // On any exception the input is returned marked verified, with its Classification left
            // as it was.
            UnValidatedAddress.Verified = true;
            toastService.ShowError("An error has occurred. Please try again.");
            Console.WriteLine(ex.Message); 
        }

        return UnValidatedAddress;
    }
    
    private async Task<Address> ShowCandidates(Address address)
    {
        // The dialog has no close button and cannot be dismissed by clicking the background, so it
        // ends through AddressSuggestionsComponent.
        var modalOptions = new ModalOptions()
        {
            Size = ModalSize.Custom,
            SizeCustomClass = "modal-thirty-three",
            HideHeader = true,
            HideCloseButton = true,
            DisableBackgroundCancel = true,
            ActivateFocusTrap = false
        };

        var parameters = new ModalParameters();
        parameters.Add("AddySuggestions", addressCandidates);

        var dialog = await Modal.Show<AddressSuggestionsComponent>("", parameters, modalOptions).Result;

        if (!dialog.Cancelled)
        {
            var answer = dialog.Data as Candidate;

            // The original-address marker is recognised only by its BuildingName text.
            if (answer != null && answer.AddressKeyFormat.BuildingName != "Confirm and Use Original Address")
            {

                // The first address line becomes AddressOne and the rest are joined with ", ": ["1
                // Main St","Apt 2","Rear"] gives AddressTwo "Apt 2, Rear". The extended postcode
                // is appended with "-", giving "12345-6789".
                var newAddress = new Address
                {
                    AccountId = address.AccountId,
                    AddressId = address.AddressId,
                    NameOne = address.NameOne,
                    NameTwo = address.NameTwo,
                    AddressOne = answer.AddressKeyFormat.AddressLine[0] ?? string.Empty,
                    AddressTwo = string.Join(", ", answer.AddressKeyFormat.AddressLine.Skip(1)),
                    State = answer.AddressKeyFormat.PoliticalDivision1,
                    City = answer.AddressKeyFormat.PoliticalDivision2,
                    Zip = string.IsNullOrEmpty(answer.AddressKeyFormat.PostcodeExtendedLow) ? answer.AddressKeyFormat.PostcodePrimaryLow : answer.AddressKeyFormat.PostcodePrimaryLow + "-" + answer.AddressKeyFormat.PostcodeExtendedLow,
                    Country = answer.AddressKeyFormat.CountryCode,
                    Classification = answer.AddressClassification.Description.Substring(0, 1),
                    Verified = true,
                    IsDrop = true
                };
                
                // If the candidate's text differs from Addy, ignoring case, the new address is
                // returned. When there is an account id and IsSAPAddress is set, the chosen
                // candidate is also posted to BadAddyEmail. Any key up in the card clears
                // IsSAPAddress, so typing suppresses that post.
                if (!string.Equals(Addy.ToString(), newAddress.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    if(!string.IsNullOrEmpty(newAddress.AccountId) && Addy.IsSAPAddress)
                    {
                        var response = await httpClient.PostAsJsonAsync<AddressKey>($"/apis/cart/BadAddyEmail/{newAddress.AccountId}", answer.AddressKeyFormat);
                        if (response.StatusCode != HttpStatusCode.OK)
                            Console.WriteLine($"Error sending bad address email \n code: {response.StatusCode} \n error: {response.ReasonPhrase}");
                    }

                    return newAddress;
                }
                else
                {
                    // A candidate with the same text keeps the existing object and only takes its
                    // verified state and classification.
                    Addy.Verified = true;
                    Addy.Classification = newAddress.Classification;
                }
            }
            else if (answer?.AddressKeyFormat.BuildingName == "Confirm and Use Original Address")
            {
                // Choosing the original keeps the typed address, marked verified, with the
                // marker's classification "U".
                Addy.Verified = true;
                Addy.IsDrop = true;
                Addy.Classification = answer.AddressClassification.Description.Substring(0, 1);
                return Addy;
            }
        }
        
        // A cancelled dialog or null answer returns the address unchanged; from SubmitChanges it
        // is still unverified.
        return address;
    }

    private void CompleteEdit(Address newAddy)
    {
        // The baseline is reset before the callback, so a parent re-render triggered by the
        // callback sees no change.
        uneditedAddress = newAddy.ToNoNameString();

        this.OnEditCompleted?.Invoke(newAddy);
    }

    /// <summary>
    /// Posts the address and, when the reply reports Success, stores the returned id in AddressId
    /// and completes the edit. On an HTTP failure or Success false nothing else happens: no
    /// callback, and the baseline is unchanged.
    /// </summary>
    private async Task SaveAddress(Address address)
    {
        var response = await httpClient.PostAsJsonAsync<Address>($"/api/Address", address);
        var saveResponse = response.IsSuccessStatusCode ? await response.Content.ReadFromJsonAsync<ApiResponseResult<decimal>>() : null;
        if (saveResponse != null && saveResponse.Success)
        {
            address.AddressId = saveResponse.Result;
            CompleteEdit(address);
        }
    }
}
