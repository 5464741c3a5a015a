/*
 * Backs the billing and shipping step of the credit application, reading and writing addresses on
 * the creditObject held by the creditAppState parameter. On first initialization it loads the
 * country list from locations.json. The PO box setter and the two postal code handlers change that
 * object directly, so anything else holding the same state sees the changes.
 */
using TeltaZa.Client.Code;

using TeltaZa.Shared.Models.Addresses;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using Microsoft.FeatureManagement;

namespace TeltaZa.Client.Pages.CreditApp
{
    public partial class BillingAndShipping
    {
        [Parameter] public CreditAppState creditAppState { get; set; }
        [Parameter] public string language { get; set; }       
        [Inject] private HttpClient _httpClient { get; set; }
        [CascadingParameter] private EditContext editContext { get; set; }       
        List<Country> countries = new List<Country>();
        /// <summary>
        /// Each yields "hidden" unless language is exactly its culture, so any other language value
        /// hides both texts.
        /// </summary>
        private string text_en => language == "en-US" ? "" : "hidden";
        private string text_fr => language == "fr-FR" ? "" : "hidden";
        /// <summary>
        /// Choosing a PO box also sets shipping_sameAsBilling to false; clearing it leaves that
        /// flag unchanged.
        /// </summary>
        protected void SetIsPOBox(bool e)
        {
            creditAppState.creditObject.billing_isPOBox = e;
            if (e)
            {
                creditAppState.creditObject.shipping_sameAsBilling = !e;
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // Until this request completes, countries is the empty list from its initializer.
            countries = await _httpClient.GetFromJsonAsync<List<Country>>("locations.json");
        }

        private void CheckBillingPostalCode()
        {
            if (creditAppState.creditObject.billing_country == "US")
            {
                return;
            }


            // Matches only letter, digit, letter, one space, digit, letter, digit, with the first
            // letter from the listed set; matching is case-sensitive.
            var reg = new Regex(@"(^[ABCEGHJKLMNPRSTVXY]{1}\d{1}[A-Z]{1}[ ]\d{1}[A-Z]{1}\d{1}$)");

            // A value failing the pattern has its spaces removed and one inserted after the third
            // character, e.g. "K1A0B1" becomes "K1A 0B1"; "K1" stays "K1", and lowercase is not
            // uppercased.
            if (creditAppState.creditObject.billing_zip?.Length > 0 && !reg.Match(creditAppState.creditObject.billing_zip).Success)
            {
                creditAppState.creditObject.billing_zip = creditAppState.creditObject.billing_zip.Replace(" ", "");
                if (creditAppState.creditObject.billing_zip.Length >= 3)
                {
                    creditAppState.creditObject.billing_zip = creditAppState.creditObject.billing_zip.Insert(3, " ");
                }
            }

            // This handler reformats the shipping postal code as well as the billing one.
            if (creditAppState.creditObject.shipping_zip?.Length > 0 && !reg.Match(creditAppState.creditObject.shipping_zip).Success)
            {
                creditAppState.creditObject.shipping_zip = creditAppState.creditObject.shipping_zip.Replace(" ", "");
                if (creditAppState.creditObject.shipping_zip.Length >= 3)
                {
                    creditAppState.creditObject.shipping_zip = creditAppState.creditObject.shipping_zip.Insert(3, " ");
                }
            }
        }

        private void CheckShippingPostalCode()
        {
            if (creditAppState.creditObject.billing_country == "US")
            {
                return;
            }

            // Same pattern and reformatting as the billing handler, applied only to the shipping
            // postal code.
            var reg = new Regex(@"(^[ABCEGHJKLMNPRSTVXY]{1}\d{1}[A-Z]{1}[ ]\d{1}[A-Z]{1}\d{1}$)");

            if (creditAppState.creditObject.shipping_zip?.Length > 0 && !reg.Match(creditAppState.creditObject.shipping_zip).Success)
            {
                creditAppState.creditObject.shipping_zip = creditAppState.creditObject.shipping_zip.Replace(" ", "");
                if (creditAppState.creditObject.shipping_zip.Length >= 3)
                {
                    creditAppState.creditObject.shipping_zip = creditAppState.creditObject.shipping_zip.Insert(3, " ");
                }
            }
        }
    }
}
