/*
 * Holds every answer of a credit application form as flat, prefixed members. These cover country
 * and account setup, billing and shipping addresses, and the buyer, accounts and document-delivery
 * contacts. They also cover business settings, card, tax, parent company, banking and applicant
 * details, plus the partners matched by zip. Data annotations define the validation rules, and
 * each message comes from a CreditObjectResource key where one is named. Many members start with
 * fixed codes and texts, so a new instance already carries those defaults. Only the user's answers
 * need to be filled in before validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TeltaZa.Shared.Models.Credit;
using TeltaZa.Shared.Models.Credit;

/// <summary>
/// The attributes act only when a caller runs the data-annotation validator. Required rejects null,
/// empty and whitespace-only strings. RegularExpression passes both null and empty values, while
/// StringLength, MinLength and EmailAddress pass null only.
/// </summary>
public class CreditObject
{

    /// <summary>
    /// This is a public field, so JsonInclude is what makes System.Text.Json write and read it.
    /// Each new instance gets a fresh GUID string, which a deserialized value replaces when the
    /// JSON contains one.
    /// </summary>
    [JsonInclude]
    public string credit_AppID = Guid.NewGuid().ToString();
    public string credit_Captcha { get; set; } = string.Empty;
    public string credit_refCode { get; set; } = string.Empty;
    /// <summary>
    /// Both attributes point at the same resource key, so a null, blank or empty value shows the
    /// same message.
    /// </summary>
    [Required(ErrorMessageResourceName = "country_customerType_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    [MinLength(1, ErrorMessageResourceName = "country_customerType_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? country_customerType { get; set; }
    /// <summary>
    /// Preset setup codes with no validation, so any value a caller assigns passes.
    /// </summary>
    public string country_accountGroup { get; set; } = "C&B Sold-to Party";
    public string country_billToCountry { get; set; } = "0010";
    public string country_salesOrg { get; set; } = "0010";
    public string country_distributionChannel { get; set; } = "10";
    public string country_division { get; set; } = "00";
    public string country_customerGroup { get; set; } = string.Empty;

    /// <summary>
    /// Required rejects null or blank, and this has no default, so a new instance fails here until
    /// a name is set.
    /// </summary>
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? billing_companyName { get; set; }
    public string billing_attention { get; set; } = string.Empty;
    public string billing_searchTerm { get; set; } = string.Empty;
    public bool billing_isPOBox { get; set; }

    /// <summary>
    /// MinLength names no resource, so its failure uses the framework's default message and not a
    /// CreditObjectResource text.
    /// </summary>
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    [MinLength(1)]
    public string? billing_addressOne { get; set; }
    public string billing_addressTwo { get; set; } = string.Empty;

    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? billing_city { get; set; }
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? billing_state { get; set; }
    /// <summary>
    /// A valid zip is either five digits with an optional dash and four more digits, or
    /// letter-digit-letter, any spaces, then digit-letter-digit. The second form accepts uppercase
    /// only, with the first letter from the listed set. "12345-6789" (10 characters) and "K1A 0B1"
    /// pass. "k1a 0b1" fails the pattern, and "1234" fails both StringLength and the pattern.
    /// </summary>
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    [StringLength(10, MinimumLength = 5)]
    [RegularExpression(@"(^\d{5}(-\d{4})?$)|(^[ABCEGHJKLMNPRSTVXY]{1}\d{1}[A-Z]{1} *\d{1}[A-Z]{1}\d{1}$)", ErrorMessageResourceName = "zipcode_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? billing_zip { get; set; }
    public string billing_country { get; set; } = "US";
    /// <summary>
    /// Nothing here copies billing into shipping; the shipping address members keep their own
    /// Required checks whatever this flag holds.
    /// </summary>
    public bool shipping_sameAsBilling { get; set; }
    public string billing_jurisdiction { get; set; } = string.Empty;
    /// <summary>
    /// RegularExpressionAttribute passes only when the match covers the whole value. So even
    /// without an end anchor the phone must be exactly "(ddd)ddd-dddd". "(555)123-4567" passes,
    /// while "(555) 123-4567" and "555-123-4567" fail.
    /// </summary>
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    [RegularExpression(@"^[(][0-9]{3}[)][0-9]{3}[-][0-9]{4}", ErrorMessageResourceName = "phone_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? billing_phone { get; set; }
    /// <summary>
    /// Optional: the empty default passes because RegularExpression accepts empty values, but any
    /// non-empty fax must match the phone format.
    /// </summary>
    [RegularExpression(@"^[(][0-9]{3}[)][0-9]{3}[-][0-9]{4}", ErrorMessageResourceName = "phone_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string billing_fax { get; set; } = string.Empty;
    public string billing_language { get; set; } = "EN";

    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? shipping_companyName { get; set; }
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? shipping_addressOne { get; set; }
    public string shipping_addressTwo { get; set; } = string.Empty;
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? shipping_city { get; set; }
    /// <summary>
    /// Unlike billing_state, this has no Required check and starts empty.
    /// </summary>
    public string shipping_state { get; set; } = string.Empty;
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    [StringLength(10, MinimumLength = 5)]
    [RegularExpression(@"(^\d{5}(-\d{4})?$)|(^[ABCEGHJKLMNPRSTVXY]{1}\d{1}[A-Z]{1} *\d{1}[A-Z]{1}\d{1}$)", ErrorMessageResourceName = "zipcode_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? shipping_zip { get; set; }
    /// <summary>
    /// Required with no default, while billing_country starts as "US", so a new instance fails here
    /// until a country is set.
    /// </summary>
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? shipping_country { get; set; }
    public string shipping_jurisdiction { get; set; } = string.Empty;

    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? contacts_buyer_nameFirst { get; set; }
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? contacts_buyer_nameLast { get; set; }
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    [RegularExpression(@"^[(][0-9]{3}[)][0-9]{3}[-][0-9]{4}", ErrorMessageResourceName = "phone_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? contacts_buyer_phone { get; set; }
    [RegularExpression(@"^[(][0-9]{3}[)][0-9]{3}[-][0-9]{4}", ErrorMessageResourceName = "phone_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string contacts_buyer_fax { get; set; } = string.Empty;
    /// <summary>
    /// EmailAddress only checks for a single '@' that is neither the first nor the last character,
    /// with no line breaks, so "a@b" passes.
    /// </summary>
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    [EmailAddress(ErrorMessageResourceName = "email_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? contacts_buyer_email { get; set; }
    /// <summary>
    /// Buyer preset codes. The accounts, invoice, statements and acknowledgement contacts each
    /// carry their own preset department and function codes.
    /// </summary>
    public string contacts_buyer_department { get; set; } = "3030";
    public string contacts_buyer_function { get; set; } = "03";
    public string contacts_buyer_format { get; set; } = string.Empty;
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? contacts_accounts_nameFirst { get; set; }
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? contacts_accounts_nameLast { get; set; }
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    [RegularExpression(@"^[(][0-9]{3}[)][0-9]{3}[-][0-9]{4}", ErrorMessageResourceName = "phone_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? contacts_accounts_phone { get; set; }
    [RegularExpression(@"^[(][0-9]{3}[)][0-9]{3}[-][0-9]{4}", ErrorMessageResourceName = "phone_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string contacts_accounts_fax { get; set; } = string.Empty;
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    [EmailAddress(ErrorMessageResourceName = "email_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string? contacts_accounts_email { get; set; }
    public string contacts_accounts_department { get; set; } = "2020";
    public string contacts_accounts_function { get; set; } = "02";
    public string contacts_accounts_format { get; set; } = string.Empty;
    /// <summary>
    /// The invoice contact starts with a fixed last name and format text, so only its email must be
    /// supplied.
    /// </summary>
    public string contacts_invoice_delivery { get; set; } = "Z";
    public string contacts_invoice_nameFirst { get; set; } = string.Empty;
    public string contacts_invoice_nameLast { get; set; } = "Invoices";
    public string contacts_invoice_phone { get; set; } = string.Empty;
    public string contacts_invoice_fax { get; set; } = string.Empty;

    /// <summary>
    /// Starts empty yet is Required, so a new instance fails here until an email is set; the empty
    /// default also fails EmailAddress.
    /// </summary>
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    [EmailAddress(ErrorMessageResourceName = "email_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string contacts_invoice_email { get; set; } = string.Empty;
    public string contacts_invoice_department { get; set; } = "6060";
    public string contacts_invoice_function { get; set; } = "09";
    public string contacts_invoice_format { get; set; } = "Billing Documents";
    /// <summary>
    /// Delivery flags are strings such as "false", not booleans, so checks must compare the text.
    /// </summary>
    public string contacts_statements_delivery { get; set; } = "false";
    public string contacts_statements_nameFirst { get; set; } = string.Empty;
    public string contacts_statements_nameLast { get; set; } = "Statements";
    public string contacts_statements_phone { get; set; } = string.Empty;
    public string contacts_statements_fax { get; set; } = string.Empty;

    /// <summary>
    /// Same rule as the invoice email: empty by default, so it fails until set.
    /// </summary>
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    [EmailAddress(ErrorMessageResourceName = "email_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string contacts_statements_email { get; set; } = string.Empty;
    public string contacts_statements_department { get; set; } = "6060";
    public string contacts_statements_function { get; set; } = "10";
    public string contacts_statements_format { get; set; } = "Statement";
    public string contacts_acknowledgement_delivery { get; set; } = "false";
    public string contacts_acknowledgement_nameFirst { get; set; } = string.Empty;
    public string contacts_acknowledgement_nameLast { get; set; } = "Order";
    public string contacts_acknowledgement_phone { get; set; } = string.Empty;
    public string contacts_acknowledgement_fax { get; set; } = string.Empty;

    /// <summary>
    /// Same rule again: the acknowledgement email must be set before the object validates.
    /// </summary>
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    [EmailAddress(ErrorMessageResourceName = "email_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string contacts_acknowledgement_email { get; set; } = string.Empty;
    public string contacts_acknowledgement_department { get; set; } = "6060";
    public string contacts_acknowledgement_function { get; set; } = "08";
    public string contacts_acknowledgement_format { get; set; } = "Billing Order Acknowledgements";

    /// <summary>
    /// Business-settings defaults held as fixed codes; none of them is validated.
    /// </summary>
    public string additional_purchaseOrder { get; set; } = "n";
    public string additional_poFormat { get; set; } = string.Empty;
    public string additional_freightInsurance { get; set; } = "YY";
    public string additional_salesOffice { get; set; } = string.Empty;
    public string additional_currency { get; set; } = "USD";
    public string additional_pricingProc { get; set; } = "1";
    public string additional_website { get; set; } = string.Empty;
    public string additional_dunBradstreet { get; set; } = string.Empty;
    public string additional_asiNumber { get; set; } = string.Empty;
    public string additional_structure { get; set; } = string.Empty;
    public string additional_dateEstablished { get; set; } = string.Empty;
    public string additional_deliveryPriority { get; set; } = "2";
    public string additional_shippingConditions { get; set; } = "CA";
    public string additional_plant { get; set; } = string.Empty;
    public string additional_maxPartialDeliveries { get; set; } = string.Empty;
    public string additional_rebates { get; set; } = "X";
    public string additional_incoterms { get; set; } = "FOB";
    public string additional_termsofPayment { get; set; } = "NT30";
    public string additional_packingMaterial { get; set; } = "2";
    public string additional_reconAcc { get; set; } = "114010";
    public string additional_sortKey { get; set; } = "100";
    public string additional_paymentHistory { get; set; } = "X";
    public string additional_paymentMethods { get; set; } = string.Empty;
    public string additional_lockbox { get; set; } = string.Empty;
    public string additional_bankStatement { get; set; } = string.Empty;

    /// <summary>
    /// Card request number, type, token, expiry and name start empty and carry no validation.
    /// </summary>
    [JsonInclude]
    public string cc_ReqNum { get; set; } = string.Empty;
    public string cc_Type { get; set; } = string.Empty;
    public string cc_Token { get; set; } = string.Empty;
    public string cc_Expire { get; set; } = string.Empty;
    public string cc_Name { get; set; } = string.Empty;

    public string tax_Cat { get; set; } = "UTXJ";

    /// <summary>
    /// Required names no resource, so the framework's default message is shown. The empty default
    /// fails until a value is set.
    /// </summary>
    [Required]
    public string tax_Exempt { get; set; } = string.Empty;
    public string tax_resaleTaxCert { get; set; } = string.Empty;
    /// <summary>
    /// Set when the object is built, from local time as month/day/year. In a custom format '/'
    /// becomes the current culture's date separator, so the text can differ by culture.
    /// </summary>
    public string tax_exemptionDate { get; set; } = DateTime.Now.ToString("MM/dd/yyyy");
    /// <summary>
    /// Expiry defaults to a fixed far-future date held as text.
    /// </summary>
    public string tax_exemptionDateExpire { get; set; } = "12/31/9999";
    public string tax_CAState { get; set; } = string.Empty;
    public string tax_certFile { get; set; } = string.Empty;
    public string tax_ca_GSTHST { get; set; } = string.Empty;
    public string tax_ca_QSTPST { get; set; } = string.Empty;
    public string tax_ca_taxClassification { get; set; } = string.Empty;

    public string parentCompany_name { get; set; } = string.Empty;
    public string parentCompany_address { get; set; } = string.Empty;
    public string parentCompany_city { get; set; } = string.Empty;
    public string parentCompany_state { get; set; } = string.Empty;
    public string parentCompany_zip { get; set; } = string.Empty;
    /// <summary>
    /// Parent-company phone and fax are optional, but a non-empty value must match the phone
    /// pattern.
    /// </summary>
    [RegularExpression(@"^[(][0-9]{3}[)][0-9]{3}[-][0-9]{4}", ErrorMessageResourceName = "phone_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string parentCompany_phone { get; set; } = string.Empty;

    [RegularExpression(@"^[(][0-9]{3}[)][0-9]{3}[-][0-9]{4}", ErrorMessageResourceName = "phone_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string parentCompany_fax { get; set; } = string.Empty;
    public string parentCompany_email { get; set; } = string.Empty;
    public string parentCompany_contactPhone { get; set; } = string.Empty;

    public string banking_bankName { get; set; } = string.Empty;
    public string banking_contactName { get; set; } = string.Empty;
    public string banking_phone { get; set; } = string.Empty;
    public string banking_routing { get; set; } = string.Empty;
    public string banking_accountNumber { get; set; } = string.Empty;
    public string banking_referenceFile { get; set; } = string.Empty;
    /// <summary>
    /// A public field that starts as an empty list, so callers can Add without a null check.
    /// </summary>
    public List<string> banking_references = new List<string>();

    /// <summary>
    /// Applicant name and email are Required with empty defaults, so both fail on a new instance
    /// until set.
    /// </summary>
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string applicant_name { get; set; } = string.Empty;
    public string applicant_title { get; set; } = string.Empty;
    [Required(ErrorMessageResourceName = "generic_Required", ErrorMessageResourceType = typeof(CreditObjectResource))]
    [EmailAddress(ErrorMessageResourceName = "email_Format", ErrorMessageResourceType = typeof(CreditObjectResource))]
    public string applicant_email { get; set; } = string.Empty;
    /// <summary>
    /// Consent answers are text: sharing and marketing opt-in start as "yes", signing as "no", and
    /// agreement to terms starts empty.
    /// </summary>
    public string applicant_willSign { get; set; } = "no";
    public string applicant_agreesToTerms { get; set; } = string.Empty;
    public string marketing_optin { get; set; } = "yes";
    public string applicant_agreesToShare { get; set; } = "yes";

    /// <summary>
    /// These names mirror PartnerFunction, BusinessPartnerNumber and BusinessPartnerName in
    /// ZPartnersByZip; nothing in this class copies between them.
    /// </summary>
    public string partner_function { get; set; } = string.Empty;
    public string business_partner_number { get; set; } = string.Empty;
    public string business_partner_name { get; set; } = string.Empty;

    /// <summary>
    /// Null until assigned; holds the zip-based partner matches and carries no validation.
    /// </summary>
    public List<ZPartnersByZip>? repRes { get; set; }
}
