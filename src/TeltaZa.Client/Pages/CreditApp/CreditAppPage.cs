/*
 * Runs a credit application form. The page keeps no form data of its own: it reads and writes the
 * shared creditObject held by the injected CreditAppState, and after most changes it calls
 * BindValue so that state receives the object again. On first render it initializes that state and
 * subscribes to its change event, which Dispose undoes. It then loads the reseller list, fetches
 * card data or a card token, restores the two terms flags and starts a reCAPTCHA widget whose
 * JavaScript callbacks write the captcha response. Picking a country fills in currency, freight,
 * shipping and tax defaults, and both terms modals must be confirmed before
 * applicant_agreesToTerms becomes "yes". Submission checks the terms and required fields, posts
 * the object to api/CreditApp, and on success resets the object and both agreements.
 */
using TeltaZa.Client.Code;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.Credit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.ComponentModel;
using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json;
using Blazored.FluentValidation;
using Blazored.LocalStorage;
using Blazored.Modal;
using Blazored.Modal.Services;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.FeatureManagement;
using TeltaZa.Client.Shared;

namespace TeltaZa.Client.Pages.CreditApp
{
    [Route("/CreditApp")]
    [Route("/CreditApp/{Action}")]
    public partial class CreditAppPage : FragmentNavigationBase, IDisposable
    {
        /// <summary>
        /// True only while RefreshCreditAppToken waits for a new card token, with a re-render on
        /// each side so the markup can react.
        /// </summary>
        private bool wait;
        private bool loaded;
        /// <summary>
        /// Set by OnTermsSelect to true when the chosen payment terms string is null or empty.
        /// </summary>
        private bool additional_termsFlag;
        /// <summary>
        /// Mirrors the agreement stored under the "CBTC" key. ApplicantAgreesToTermsCheck needs
        /// this and AuthorizedInternetReseller both true before the applicant counts as agreeing.
        /// </summary>
        private bool CBTC;
        private bool AuthorizedInternetReseller;
        /// <summary>
        /// True from just before the POST in HandleValidSubmit until its response has been handled,
        /// on both the success and the error path.
        /// </summary>
        private bool submitting;

        [CascadingParameter]
        public IModalService Modal { get; set; }


        /// <summary>
        /// Optional route segment. When it is "ValidateCard", the first render loads stored card
        /// data instead of requesting a new card token.
        /// </summary>
        [Parameter]
        public string Action { get; set; }

        /// <summary>
        /// Yields a CSS class: "" shows the English text and "hidden" hides it. Any culture other
        /// than en-US, fr-FR included, hides it.
        /// </summary>
        private string text_en => Culture.Name == "en-US" ? "" : "hidden";

        private string text_fr => Culture.Name == "fr-FR" ? "" : "hidden";

        /// <summary>
        /// Submit stays disabled until CallbackOnSuccess stores a non-empty captcha response. First
        /// render and CallbackOnExpired both clear it again.
        /// </summary>
        private bool submitButtonDisabled => string.IsNullOrEmpty(creditAppState.creditObject.credit_Captcha);

        /// <summary>
        /// Class for the ASI number field. For example, customer type "116" or "173" gives ""
        /// (shown), and any other type gives "hidden".
        /// </summary>
        private string asiNumber => ASINumberRequiredCustomerTypes.Contains(creditAppState.creditObject.country_customerType) ? "" : "hidden";

        /// <summary>
        /// The language lives in local storage under "AppLanguage". The getter seeds "en-US" on
        /// first read, so reading it can write storage. The setter only stores the culture name.
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                if (!localStorage.ContainKey("AppLanguage"))
                {
                    localStorage.SetItem("AppLanguage", "en-US");
                }
                return CultureInfo.GetCultureInfo(localStorage.GetItem<string>("AppLanguage"));
            }
            set
            {
                localStorage.SetItem("AppLanguage", value.Name);
            }
        }

        /// <summary>
        /// This and AddTaxCertButton are complements: once tax_certFile holds a name, only the
        /// remove button is visible.
        /// </summary>
        private string RemoveTaxCertButton => string.IsNullOrEmpty(creditAppState.creditObject.tax_certFile) ? "hidden" : "";

        private string AddTaxCertButton => string.IsNullOrEmpty(creditAppState.creditObject.tax_certFile) ? "" : "hidden";

        private bool asiFieldRequired => ASINumberRequiredCustomerTypes.Contains(creditAppState.creditObject.country_customerType);

        /// <summary>
        /// Tax-exempt fields apply only to sales org "0010". ValidateForm uses the same test, so
        /// the resale certificate is required only there.
        /// </summary>
        private bool showTaxExempt => creditAppState.creditObject.country_salesOrg == "0010";

        /// <summary>
        /// One code sets bill-to country and sales org, and ToCountry converts it for the billing
        /// and shipping country. Codes "0010" and "1010" also set freight insurance, currency,
        /// shipping conditions and tax category. Any other code leaves those four fields unchanged.
        /// </summary>
        private void SetCountry(string country)
        {
            creditAppState.creditObject.country_billToCountry = country;
            creditAppState.creditObject.billing_country = TeltaZa.Shared.Extensions.ToCountry(country);
            creditAppState.creditObject.shipping_country = TeltaZa.Shared.Extensions.ToCountry(country);
            creditAppState.creditObject.country_salesOrg = country;
            // Invoice delivery resets to "Z" (Email) on every country change because
            // GetDeliveryOptions removes "P" for "1010", so an earlier "P" could end up with no
            // matching option.
            creditAppState.creditObject.contacts_invoice_delivery = "Z";
            if (country == "0010")
            {
                creditAppState.creditObject.additional_freightInsurance = "YY";
                creditAppState.creditObject.additional_currency = "USD";
                creditAppState.creditObject.additional_shippingConditions = "CA";
                creditAppState.creditObject.tax_Cat = "UTXJ";
            }
            if (country == "1010")
            {
                creditAppState.creditObject.additional_freightInsurance = "YN";
                creditAppState.creditObject.additional_currency = "CAD";
                creditAppState.creditObject.additional_shippingConditions = "LM";
                creditAppState.creditObject.tax_Cat = "CTXJ";
                // For "1010", tax_Exempt "0" never triggers the certificate rule in ValidateForm,
                // because showTaxExempt is false unless the sales org is "0010".
                SetTaxExempt("0");
            }
            BindValue();
        }

        /// <summary>
        /// For bill-to "1010" this returns a filtered copy holding only "Z"/Email. Every other
        /// country gets the shared invoiceDeliveryOptions instance itself.
        /// </summary>
        private Dictionary<string, string> GetDeliveryOptions()
        {
            if (creditAppState.creditObject.country_billToCountry == "1010")
            {
                return invoiceDeliveryOptions.Where(x => x.Key != "P").ToDictionary(x => x.Key, x => x.Value);
            }
            return invoiceDeliveryOptions;
        }

        /// <summary>
        /// All setup runs only on the first render. InitializeAsync must finish before the handler
        /// is attached and before creditObject is read or changed below.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await creditAppState.InitializeAsync();
                creditAppState.OnCreditAppStateChanged += StateHasChanged;
                resellersSelection = await _httpClient.GetFromJsonAsync<List<ResellersSelection>>("resellersSelection.json?v3");
                // On a return through /CreditApp/ValidateCard, card data is loaded. Otherwise, if
                // the saved terms are already "CCD", a fresh token and verify URL are requested.
                if (Action == "ValidateCard")
                {
                    await creditAppState.GetCreditCardData();
                }
                else if (creditAppState.creditObject.additional_termsofPayment == "CCD")
                {
                    await RefreshCreditAppToken();
                }
                CBTC = await creditAppState.GetTermsAgreed("CBTC");
                AuthorizedInternetReseller = await creditAppState.GetTermsAgreed("AuthorizedInternetReseller");
                loaded = true;
                // Any captcha value already in the object is cleared, so submit stays disabled
                // until the new widget reports a response.
                creditAppState.creditObject.credit_Captcha = "";
                BindValue();
                StateHasChanged();
                // The DotNetObjectReference lets the script call CallbackOnSuccess and
                // CallbackOnExpired on this instance; "google_recaptcha" is the target element id.
                await JSRuntime.InvokeAsync<int>("googleRecaptcha", DotNetObjectReference.Create(this), "google_recaptcha", "YOUR_RECAPTCHA_SITE_KEY");
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Called from JavaScript with the captcha response. It is stored and bound, and the
        /// re-render enables the submit button.
        /// </summary>
        [JSInvokable, EditorBrowsable(EditorBrowsableState.Never)]
        public void CallbackOnSuccess(string response)
        {
            creditAppState.creditObject.credit_Captcha = response;
            BindValue();
            StateHasChanged();
        }

        /// <summary>
        /// Called from JavaScript when the captcha response expires. Clearing it disables submit
        /// until the user solves the captcha again.
        /// </summary>
        [JSInvokable, EditorBrowsable(EditorBrowsableState.Never)]
        public void CallbackOnExpired()
        {
            creditAppState.creditObject.credit_Captcha = "";
            BindValue();
            StateHasChanged();
        }

        private void SetTaxExempt(string s)
        {
            creditAppState.creditObject.tax_Exempt = s;
        }

        private void SetPurchaseOrder(string purchaseOrderRequired)
        {
            creditAppState.creditObject.additional_purchaseOrder = purchaseOrderRequired;
        }

        private void SetLanguage(string lang)
        {
            Culture = new CultureInfo(lang);
        }

        /// <summary>
        /// The terms check comes first and returns silently. Billing is copied to shipping before
        /// ValidateForm because ValidateForm requires the shipping fields. A failed validation also
        /// returns without any message.
        /// </summary>
        private async Task HandleValidSubmit()
        {
            if (!AgreedToTerms)
            {
                return;
            }
            if (creditAppState.creditObject.shipping_sameAsBilling)
            {
                SetShipSameAsBilling();
            }
            if (!ValidateForm())
            {
                return;
            }
            submitting = true;
            BindValue();
            var response = await _httpClient.PostAsJsonAsync("api/CreditApp", creditAppState.creditObject, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            if (response.IsSuccessStatusCode)
            {
                // The message is built before the object is replaced, so credit_AppID here is the
                // id of the application just posted.
                string details = "<br>Equipping you for opportunity, we process applications daily and we will send an email when your account is ready. Your application reference number is: "
                    + creditAppState.creditObject.credit_AppID
                    + "<br><br>As always, we're here to assist at orders@company.example.";
                ShowSuccessModal("Success", "Thanks! Your application has been succesfully submitted.", details);
                // After success the form starts over: a new empty object, both stored agreements
                // cleared, and applicant_agreesToTerms set back to "no".
                creditAppState.creditObject = new CreditObject();
                BindValue();
                creditAppState.SetTermsAgreed("CBTC", false);
                CBTC = false;
                creditAppState.SetTermsAgreed("AuthorizedInternetReseller", false);
                AuthorizedInternetReseller = false;
                ApplicantAgreesToTermsCheck();
            }
            else
            {
                // On failure the server's body text becomes the error details, and the form data
                // is kept for correction.
                string errors = await response.Content.ReadAsStringAsync();
                string details = "<br>Errors: <br><br>" + errors;
                ShowSuccessModal("Error", "There was an error processing your request", details);
            }
            submitting = false;
        }

        /// <summary>
        /// Copies six billing fields onto shipping, shipping_state included. All the work is
        /// synchronous, and the task is already complete when returned.
        /// </summary>
        protected Task SetShipSameAsBilling()
        {
            creditAppState.creditObject.shipping_companyName = creditAppState.creditObject.billing_companyName;
            creditAppState.creditObject.shipping_addressOne = creditAppState.creditObject.billing_addressOne;
            creditAppState.creditObject.shipping_city = creditAppState.creditObject.billing_city;
            creditAppState.creditObject.shipping_state = creditAppState.creditObject.billing_state;
            creditAppState.creditObject.shipping_zip = creditAppState.creditObject.billing_zip;
            creditAppState.creditObject.shipping_country = creditAppState.creditObject.billing_country;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Before checking, any empty country-derived field is refilled by rerunning SetCountry on
        /// the bill-to code. Checks then run in groups and return false at the first failure; no
        /// message says which field failed.
        /// </summary>
        private bool ValidateForm()
        {
            bool valid = true;
            var credit = creditAppState.creditObject;
            if (string.IsNullOrEmpty(credit.additional_freightInsurance)
                || string.IsNullOrEmpty(credit.additional_currency)
                || string.IsNullOrEmpty(credit.additional_shippingConditions)
                || string.IsNullOrEmpty(credit.tax_Cat)
                || string.IsNullOrEmpty(credit.billing_country)
                || string.IsNullOrEmpty(credit.country_salesOrg))
            {
                SetCountry(credit.country_billToCountry);
            }
            if (string.IsNullOrEmpty(credit.country_customerType)
                || string.IsNullOrEmpty(credit.country_customerGroup)
                || string.IsNullOrEmpty(credit.billing_companyName)
                || string.IsNullOrEmpty(credit.billing_addressOne)
                || string.IsNullOrEmpty(credit.billing_city)
                || string.IsNullOrEmpty(credit.billing_state)
                || string.IsNullOrEmpty(credit.billing_zip)
                || string.IsNullOrEmpty(credit.billing_phone)
                || string.IsNullOrEmpty(credit.contacts_buyer_nameFirst)
                || string.IsNullOrEmpty(credit.contacts_buyer_nameLast)
                || string.IsNullOrEmpty(credit.contacts_buyer_phone)
                || string.IsNullOrEmpty(credit.contacts_buyer_email)
                || string.IsNullOrEmpty(credit.contacts_accounts_nameFirst)
                || string.IsNullOrEmpty(credit.contacts_accounts_nameLast)
                || string.IsNullOrEmpty(credit.contacts_accounts_phone)
                || string.IsNullOrEmpty(credit.contacts_accounts_email)
                || string.IsNullOrEmpty(credit.tax_Exempt)
                || string.IsNullOrEmpty(credit.applicant_name)
                || string.IsNullOrEmpty(credit.applicant_email))
            {
                return false;
            }
            if (string.IsNullOrEmpty(credit.shipping_companyName)
                || string.IsNullOrEmpty(credit.shipping_addressOne)
                || string.IsNullOrEmpty(credit.shipping_city)
                || string.IsNullOrEmpty(credit.shipping_zip)
                || string.IsNullOrEmpty(credit.shipping_country))
            {
                return false;
            }
            // Each delivery choice needs its address. Invoice delivery "Z" needs an invoice email,
            // and statement or acknowledgement delivery set to the string "true" needs that email.
            if ((credit.contacts_invoice_delivery == "Z" && string.IsNullOrEmpty(credit.contacts_invoice_email))
                || (credit.contacts_statements_delivery == "true" && string.IsNullOrEmpty(credit.contacts_statements_email))
                || (credit.contacts_acknowledgement_delivery == "true" && string.IsNullOrEmpty(credit.contacts_acknowledgement_email)))
            {
                return false;
            }
            // For example, sales org "0010", tax_Exempt "0" and an empty tax_resaleTaxCert fails.
            // With sales org "1010" the same values pass.
            if (credit.tax_Exempt == "0" && string.IsNullOrEmpty(credit.tax_resaleTaxCert) && showTaxExempt)
            {
                return false;
            }
            // For example, customer type "173" with an empty additional_asiNumber fails. Type
            // "120" does not need the ASI number.
            if (ASINumberRequiredCustomerTypes.Contains(credit.country_customerType) && string.IsNullOrEmpty(credit.additional_asiNumber))
            {
                return false;
            }
            return valid;
        }

        /// <summary>
        /// Stores the chosen terms and binds them. Choosing "CCD" requests a new card token.
        /// RemoveCard calls this with the current terms so the same rules run again after a card is
        /// removed.
        /// </summary>
        private async Task OnTermsSelect(string terms)
        {
            if (creditAppState.creditObject != null)
            {
                creditAppState.creditObject.additional_termsofPayment = terms;
                await BindValue();
                additional_termsFlag = string.IsNullOrEmpty(terms);
                if (creditAppState.creditObject.additional_termsofPayment == "CCD")
                {
                    await RefreshCreditAppToken();
                }
            }
        }

        /// <summary>
        /// Sets wait and re-renders, then asks CreditAppState for a token, copies its VerifyUrl
        /// into creditURL and clears wait with another render.
        /// </summary>
        private async Task RefreshCreditAppToken()
        {
            wait = true;
            StateHasChanged();
            await creditAppState.RefreshCreditAppToken();
            creditURL = creditAppState.VerifyUrl;
            wait = false;
            StateHasChanged();
        }

        /// <summary>
        /// Removes the handler attached on first render, so later state changes stop calling
        /// StateHasChanged on this disposed page.
        /// </summary>
        public void Dispose()
        {
            creditAppState.OnCreditAppStateChanged -= StateHasChanged;
        }

        /// <summary>
        /// Hands the current object back to CreditAppState through SetCreditAppObject. Most setters
        /// on this page call it after a change.
        /// </summary>
        public async Task BindValue()
        {
            await creditAppState.SetCreditAppObject(false);
        }

        /// <summary>
        /// True when the object holds a non-empty cc_Token.
        /// </summary>
        public bool HasSecCCData()
        {
            return !string.IsNullOrEmpty(creditAppState.creditObject.cc_Token);
        }

        /// <summary>
        /// After the state removes the card, the current payment terms are applied again; under
        /// "CCD" that requests a new token.
        /// </summary>
        public async Task RemoveCard()
        {
            await creditAppState.RemoveCard();
            await OnTermsSelect(creditAppState.creditObject.additional_termsofPayment);
            StateHasChanged();
        }

        /// <summary>
        /// Checkbox states are stored as "yes" or "no". The matching getters compare with "yes", so
        /// null or any other value reads as unchecked.
        /// </summary>
        public void AgreeToShareClick(bool check)
        {
            creditAppState.creditObject.applicant_agreesToShare = check ? "yes" : "no";
        }

        public bool AgreeToShare => creditAppState.creditObject.applicant_agreesToShare == "yes";

        public void MarketingOptInClick(bool check)
        {
            creditAppState.creditObject.marketing_optin = check ? "yes" : "no";
        }

        public bool MarketingOptIn => creditAppState.creditObject.marketing_optin == "yes";

        public void ApplicantWillSignClick(bool check)
        {
            creditAppState.creditObject.applicant_willSign = check ? "yes" : "no";
        }

        public bool ApplicantWillSign => creditAppState.creditObject.applicant_willSign == "yes";

        /// <summary>
        /// Gate checked first in HandleValidSubmit. It is set only by ApplicantAgreesToTermsCheck.
        /// </summary>
        private bool AgreedToTerms => creditAppState.creditObject.applicant_agreesToTerms == "yes";

        /// <summary>
        /// Bill-to "1010" gets CBTCCA.htm, and every other value, empty included, gets CBTC.htm.
        /// Only TermsComponent's Agree gives Confirmed. Cancelling stores false, which withdraws an
        /// earlier agreement.
        /// </summary>
        public async Task ShowTermsModal()
        {
            var options = new ModalOptions { Size = ModalSize.Custom, SizeCustomClass = "modal-fifty-five" };
            string country = creditAppState.creditObject.country_billToCountry;
            var parameters = new ModalParameters();
            parameters.Add("File", country == "1010" ? "images/CBTCCA.htm" : "images/CBTC.htm");
            var result = await Modal.Show<TermsComponent>("COMPANY TERMS AND CONDITIONS", parameters, options).Result;
            if (result.Confirmed)
            {
                creditAppState.SetTermsAgreed("CBTC", true);
                CBTC = true;
            }
            else
            {
                creditAppState.SetTermsAgreed("CBTC", false);
                CBTC = false;
            }
            ApplicantAgreesToTermsCheck();
        }

        /// <summary>
        /// Same flow as ShowTermsModal for the reseller agreement, stored under
        /// "AuthorizedInternetReseller".
        /// </summary>
        public async void ShowResellerModal()
        {
            var options = new ModalOptions { Size = ModalSize.Custom, SizeCustomClass = "modal-fifty-five" };
            var parameters = new ModalParameters();
            parameters.Add("File", "images/AuthorizedInternetReseller.htm");
            var result = await Modal.Show<TermsComponent>("Authorized Internet Reseller Agreement", parameters, options).Result;
            if (result.Confirmed)
            {
                creditAppState.SetTermsAgreed("AuthorizedInternetReseller", true);
                AuthorizedInternetReseller = true;
            }
            else
            {
                creditAppState.SetTermsAgreed("AuthorizedInternetReseller", false);
                AuthorizedInternetReseller = false;
            }
            ApplicantAgreesToTermsCheck();
        }

        /// <summary>
        /// For example, CBTC true with AuthorizedInternetReseller false gives "no"; both true gives
        /// "yes". The result is bound and rendered.
        /// </summary>
        public void ApplicantAgreesToTermsCheck()
        {
            if (CBTC && AuthorizedInternetReseller)
            {
                creditAppState.creditObject.applicant_agreesToTerms = "yes";
            }
            else
            {
                creditAppState.creditObject.applicant_agreesToTerms = "no";
            }
            BindValue();
            StateHasChanged();
        }

        /// <summary>
        /// Packs type, group and sales office as "type,group,office". For example, "116,20,S1" sets
        /// type 116, group 20, bank statement "C" and office S1. A value of fewer than three parts
        /// ("Select Option") clears the choice; the group must be a key in AccountStatementDictionary.
        /// </summary>
        public string CustomerTypeAndGroup
        {
            // Empty parts still give three pieces (",,"), so the value the getter returns always
            // splits back into three parts in the setter.
            get
            {
                return creditAppState.creditObject.country_customerType + "," + creditAppState.creditObject.country_customerGroup + "," + creditAppState.creditObject.additional_salesOffice;
            }
            set
            {
                // Parts beyond the third are ignored. For example, "116,20,S1,X" uses 116, 20 and
                // S1.
                string[] parts = value.Split(',');
                if (parts.Length < 3)
                {
                    parts = new[] { "", "", "" };
                }
                creditAppState.creditObject.country_customerType = parts[0];
                creditAppState.creditObject.country_customerGroup = parts[1];
                // For example, group "56" gives "R". A group that is not a key, such as "99" or
                // "", gives "".
                creditAppState.creditObject.additional_bankStatement = AccountStatementDictionary.GetValueOrDefault(parts[1], "");
                creditAppState.creditObject.additional_salesOffice = parts[2];
            }
        }

        /// <summary>
        /// Shows both success and error messages. A null title is replaced with "".
        /// </summary>
        private async Task ShowSuccessModal(string title, string text1, string text2)
        {
            var options = new ModalOptions { Size = ModalSize.Custom, SizeCustomClass = "modal-fifty-five" };
            var parameters = new ModalParameters();
            parameters.Add("text1", text1);
            parameters.Add("text2", text2);
            await Modal.Show<GenericInfoComponent>(title ?? "", parameters, options).Result;
        }

        /// <summary>
        /// Passes the culture and application id to the upload modal. On confirm, the returned data
        /// becomes tax_certFile, which switches the visible button from add to remove.
        /// </summary>
        private async Task TaxExemptUpload()
        {
            var options = new ModalOptions { Size = ModalSize.Custom, SizeCustomClass = "modal-fifty-five" };
            var parameters = new ModalParameters();
            parameters.Add("Culture", Culture);
            parameters.Add("appID", creditAppState.creditObject.credit_AppID);
            var result = await Modal.Show<UploadTaxFileComponent>("Upload exemption certificate (PDF or TIFF)", parameters, options).Result;
            if (result.Confirmed)
            {
                creditAppState.creditObject.tax_certFile = result.Data.ToString();
                BindValue();
            }
        }

        /// <summary>
        /// The stored file name is appended to the DELETE path. It is cleared only when the call
        /// succeeds, so after a failure the remove button stays visible.
        /// </summary>
        private async Task RemoveTaxExemptFile()
        {
            var response = await _httpClient.DeleteAsync("/api/CreditApp/TaxCert/" + creditAppState.creditObject.tax_certFile);
            if (response.IsSuccessStatusCode)
            {
                creditAppState.creditObject.tax_certFile = string.Empty;
                BindValue();
            }
        }
        
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        private NavigationManager navigationManager { get; set; }
        [Inject]
        private ISyncLocalStorageService localStorage { get; set; }
        [Inject]
        private HttpClient _httpClient { get; set; }
        [Inject] 
        private CreditAppState creditAppState { get; set; }

        private string language = "en-US";

        /// <summary>
        /// Keys are what OnTermsSelect stores. "CCD" is the only one that triggers a card token
        /// request.
        /// </summary>
        private Dictionary<string, string> paymentSelectionTerms = new Dictionary<string, string>
        {
            { "NT30", "Net 30" },
            { "CCD", "Credit card" }
        };

        /// <summary>
        /// Shared instance. GetDeliveryOptions returns it unchanged except for "1010", which gets a
        /// copy without "P".
        /// </summary>
        private Dictionary<string, string> invoiceDeliveryOptions = new Dictionary<string, string>
        {
            { "Z", "Email" },
            { "P", "Mail" }
        };

        private List<string> businessStructureOptions = new List<string> { "Corporation", "Sole Proprietor", "Partnership", "LLC", "Other" };

        /// <summary>
        /// Maps a customer group to the bank statement letter set by CustomerTypeAndGroup. Groups
        /// "50" and "56" share "R".
        /// </summary>
        private Dictionary<string, string> AccountStatementDictionary = new Dictionary<string, string>
        {
            { "20", "C" },
            { "30", "G" },
            { "50", "R" },
            { "56", "R" },
            { "60", "B" },
            { "70", "P" }
        };

        private CustomerAccount customerAccount = new CustomerAccount();

        /// <summary>
        /// Empty until RefreshCreditAppToken copies VerifyUrl in, and replaced on every refresh.
        /// </summary>
        private string creditURL = string.Empty;

        /// <summary>
        /// Customer types that need an ASI number; asiNumber, asiFieldRequired and ValidateForm all
        /// read this list.
        /// </summary>
        private List<string> ASINumberRequiredCustomerTypes = new List<string> { "116", "173" };

        /// <summary>
        /// The two cultures offered, matching the text_en and text_fr visibility switches.
        /// </summary>
        protected CultureInfo[] supportedLanguages = new CultureInfo[] { new CultureInfo("en-US"), new CultureInfo("fr-FR") };

        /// <summary>
        /// Empty until first render replaces it with the list read from resellersSelection.json.
        /// </summary>
        private List<ResellersSelection> resellersSelection = new List<ResellersSelection>();
    }
}
