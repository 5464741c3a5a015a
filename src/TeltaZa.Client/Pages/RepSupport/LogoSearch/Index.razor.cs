/*
 * Implements a logo search page built by hand in BuildRenderTree. Logos are fetched in one of two
 * ways. The search form sends description, account number and logo number to the logos endpoint.
 * Alternatively, clicking an account in a list loaded by first character copies its number into
 * the form and fetches that account's logos. Both paths write the shared Logos list and the
 * LogosAreLoading flag that RenderLogos reads. OnInitializedAsync fills the picker characters and
 * loads the first account list, and each later change of the picked character reloads that list.
 */
using TeltaZa.Client.Code;
using TeltaZa.Client.Shared;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.Logos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;

namespace TeltaZa.Client.Pages.RepSupport.LogoSearch
{
    /// <summary>
    /// The page uses the authenticated layout and is served at /LogoSearch; all markup comes from
    /// the render methods below.
    /// </summary>
    [Layout(typeof(AuthenticatedLayout))]
    [Route("/LogoSearch")]
    public class Index : ComponentBase
    {
        #region Injections
        /// <summary>
        /// The account ID in appState decides whether GetSAPAccountsAsync requests anything at all.
        /// </summary>
        [Inject] private AppState appState { get; set; }
        [Inject] private HttpClient httpClient { get; set; }

        #endregion

        #region Models
        /// <summary>
        /// Model for the EditForm. Its fields default to empty strings so the search query always
        /// has a value for each parameter.
        /// </summary>
        private class LogoSearchForm
        {
            public string LogoDescription { get; set; } = string.Empty;
            public string AccountNumber { get; set; } = string.Empty;
            public string LogoNumber { get; set; } = string.Empty;
        }
        #endregion Models

        /// <summary>
        /// The search inputs and SetSAPAccountAsync share this form, so clicking an account changes
        /// the Account Number box and any later search.
        /// </summary>
        private LogoSearchForm Form = new();

        private bool SAPAccountsAreLoading = false;
        private bool LogosAreLoading = false;
        /// <summary>
        /// Filled in OnInitializedAsync before its first await, so the picker has options by the
        /// first render.
        /// </summary>
        private List<char> Alphanumerics = new List<char>();
        /// <summary>
        /// Setting this clears the name filter and starts a reload of the account list without
        /// awaiting it. GetSAPAccountsAsync calls StateHasChanged in its finally block, so the list
        /// redraws when that request ends.
        /// </summary>
        private char SAPAccountFirstCharacterFilter
        {
            get => _sapAccountFirstCharacterFilter;
            set
            {
                _sapAccountFirstCharacterFilter = value;
                SAPAccountNameFilter = string.Empty;
                GetSAPAccountsAsync(appState.CustomerAccountState.AccountID);
            }
        }
        /// <summary>
        /// Starts at 'a', the first picker option, so the initial load and the selected option
        /// agree.
        /// </summary>
        private char _sapAccountFirstCharacterFilter = 'a';
        private OrderAccount? SelectedSAPAccount = null;
        private string SAPAccountNameFilter = string.Empty;
        /// <summary>
        /// Recomputed on every read as a case-insensitive substring match on Name, so "sea" keeps
        /// "Seattle Sports". An empty filter keeps every account, and the result is null while
        /// SAPAccounts is null.
        /// </summary>
        private List<OrderAccount>? SAPAccountsFiltered
        {
            get
            {
                return SAPAccounts?.Where(x => x.Name.Contains(SAPAccountNameFilter, StringComparison.CurrentCultureIgnoreCase)).ToList();
            }
        }
        /// <summary>
        /// Null until a successful load. RenderAccountList then shows neither the name box nor the
        /// list.
        /// </summary>
        private List<OrderAccount>? SAPAccounts;
        /// <summary>
        /// Null means no search has finished yet, so nothing is shown. An empty list shows the
        /// no-results message instead.
        /// </summary>
        List<SAPAccountLogo>? Logos;

        #region Rendering
        /// <summary>
        /// Each helper uses its own hundred-block of sequence numbers, and these must stay constant
        /// per source location because the renderer diffs by them. The search form comes first,
        /// then a row with the picker, account list and logo results.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row px-1");
            builder.OpenComponent<EditForm>(2);
            builder.AddAttribute(3, "Model", Form);
            // Submitting runs GetLogosForSearchAsync. This component is the callback's receiver,
            // so it re-renders when the returned task completes.
            builder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, GetLogosForSearchAsync));
            // The EditContext passed in is ignored; the method group itself serves as the form's
            // child content.
            builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => RenderSearchFields));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row px-1");
            builder.AddMarkupContent(12, "<h5 class=\"fw-bold\">Get Logos for Account</h5>");

            // The character picker appears only for users meeting the named policy. Others still
            // get the list loaded for the default character.
            builder.OpenComponent<AuthorizeView>(13);
            builder.AddAttribute(14, "Policy", "AtLeastCustomerService");
            builder.AddAttribute(15, "Authorized", (RenderFragment<AuthenticationState>)(authenticationState => RenderFirstCharacterPicker));
            builder.CloseComponent();

            // These render outside the AuthorizeView, so every user of the page sees the account
            // list and the results.
            RenderAccountList(builder);
            RenderLogos(builder);

            builder.CloseElement();
        }

        /// <summary>
        /// Each input pairs a formatted value with an onchange binder, the hand-written form of a
        /// bind. Form fields therefore update when the input changes, not on each keystroke.
        /// </summary>
        private void RenderSearchFields(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(100, "<h5 class=\"fw-bold\">Search Logos</h5>");
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "row mb-3");

            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "col-md-3 col-12");
            builder.AddMarkupContent(112, "<label for=\"description-input\" class=\"form-label fw-bold\"><small>Description</small></label>");
            builder.OpenElement(113, "input");
            builder.AddAttribute(114, "class", "form-control form-control-sm");
            builder.AddAttribute(115, "id", "description-input");
            builder.AddAttribute(116, "type", "text");
            builder.AddAttribute(117, "placeholder", "Ex: Seahawks");
            builder.AddAttribute(118, "value", BindConverter.FormatValue(Form.LogoDescription));
            builder.AddAttribute(119, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Form.LogoDescription = value, Form.LogoDescription));
            // Tells the renderer the onchange handler updates the value attribute, so diffing does
            // not overwrite what the user typed.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(120, "div");
            builder.AddAttribute(121, "class", "col-md-3 col-12");
            builder.AddMarkupContent(122, "<label for=\"account-number-input\" class=\"form-label fw-bold\"><small>Account Number</small></label>");
            builder.OpenElement(123, "input");
            builder.AddAttribute(124, "class", "form-control form-control-sm");
            builder.AddAttribute(125, "id", "account-number-input");
            builder.AddAttribute(126, "type", "text");
            builder.AddAttribute(127, "placeholder", "Ex: 1011641");
            builder.AddAttribute(128, "value", BindConverter.FormatValue(Form.AccountNumber));
            builder.AddAttribute(129, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Form.AccountNumber = value, Form.AccountNumber));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "class", "col-md-3 col-12");
            builder.AddMarkupContent(132, "<label for=\"logo-number-input\" class=\"form-label fw-bold\"><small>Logo Number</small></label>");
            builder.OpenElement(133, "input");
            builder.AddAttribute(134, "class", "form-control form-control-sm");
            builder.AddAttribute(135, "id", "logo-number-input");
            builder.AddAttribute(136, "type", "text");
            builder.AddAttribute(137, "placeholder", "Ex: 14008");
            builder.AddAttribute(138, "value", BindConverter.FormatValue(Form.LogoNumber));
            builder.AddAttribute(139, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Form.LogoNumber = value, Form.LogoNumber));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            // A plain submit button; clicking it makes the EditForm run its submit path.
            builder.AddMarkupContent(140, "<div class=\"col-md-2 col-12 d-flex justify-content-center\"><button type=\"submit\" class=\"btn btn-sm btn-primary align-self-end\">Search</button></div>");
            builder.CloseElement();
        }

        /// <summary>
        /// The char binder converts the chosen option's value back to a char. Assigning it goes
        /// through the property setter, which reloads the account list.
        /// </summary>
        private void RenderFirstCharacterPicker(RenderTreeBuilder builder)
        {
            builder.OpenElement(200, "div");
            builder.AddAttribute(201, "class", "col-xl-1 col-md-2 col-3 mb-3");
            builder.OpenElement(202, "select");
            builder.AddAttribute(203, "class", "form-select form-select-sm text-center");
            builder.AddAttribute(204, "value", BindConverter.FormatValue<char>(SAPAccountFirstCharacterFilter));
            builder.AddAttribute(205, "onchange", EventCallback.Factory.CreateBinder<char>(this, value => SAPAccountFirstCharacterFilter = value, SAPAccountFirstCharacterFilter));
            builder.SetUpdatesAttributeName("value");
            // One option per character, letters a to z then digits 1 to 9. Each option's value is
            // lowercase while its shown text is uppercase.
            foreach (var character in Alphanumerics)
            {
                builder.OpenElement(206, "option");
                builder.AddAttribute(207, "class", "text-center");
                builder.AddAttribute(208, "value", character);
                builder.AddContent(209, character.ToString().ToUpper());
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Shows one of three states: a spinner while loading, the filter box and list once
        /// accounts exist, or an empty column while SAPAccounts is null.
        /// </summary>
        private void RenderAccountList(RenderTreeBuilder builder)
        {
            builder.OpenElement(300, "div");
            builder.AddAttribute(301, "class", "col-md-4 col-10 mb-3 px-2");
            builder.AddAttribute(302, "style", "max-height:600px;overflow-x:hidden;overflow-y:scroll;");
            if (SAPAccountsAreLoading)
            {
                builder.OpenComponent<LoadingSpinner>(303);
                builder.AddAttribute(304, "Text", "Loading SAP Accounts...");
                builder.CloseComponent();
            }
            else if (SAPAccounts != null)
            {
                builder.OpenElement(305, "div");
                builder.AddAttribute(306, "class", "mb-3");
                builder.OpenElement(307, "input");
                builder.AddAttribute(308, "class", "form-control form-control-sm");
                builder.AddAttribute(309, "type", "text");
                builder.AddAttribute(310, "placeholder", "Account Name");
                builder.AddAttribute(311, "value", BindConverter.FormatValue(SAPAccountNameFilter));
                // Bound to oninput so the list narrows on each keystroke: every event re-renders
                // and SAPAccountsFiltered is re-evaluated.
                builder.AddAttribute(312, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => SAPAccountNameFilter = value, SAPAccountNameFilter));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(313, "div");
                builder.AddAttribute(314, "class", "list-group");
                // Not null here, because SAPAccounts was checked just above.
                foreach (var account in SAPAccountsFiltered)
                {
                    builder.OpenElement(315, "button");
                    builder.AddAttribute(316, "type", "button");
                    // Selection is matched by Number, not by reference. An account stays
                    // highlighted after a reload if an account with the same number comes back.
                    builder.AddAttribute(317, "class", "list-group-item list-group-item-action d-flex flex-column " + (SelectedSAPAccount?.Number == account.Number ? "active" : string.Empty));
                    // The foreach variable is fresh on each pass, so each button's handler
                    // receives its own account.
                    builder.AddAttribute(318, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetSAPAccountAsync(account)));
                    builder.OpenElement(319, "span");
                    builder.OpenElement(320, "b");
                    builder.AddContent(321, account.Name);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(322, "span");
                    builder.AddContent(323, account.Number);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Shows one of four states: a spinner, the results with a total, a no-results message for
        /// an empty list, or nothing while Logos is null.
        /// </summary>
        private void RenderLogos(RenderTreeBuilder builder)
        {
            builder.OpenElement(400, "div");
            builder.AddAttribute(401, "class", "col-xl-7 col-md-6 col-12");
            if (LogosAreLoading)
            {
                builder.OpenComponent<LoadingSpinner>(402);
                builder.AddAttribute(403, "Text", "Searching Logos...");
                builder.CloseComponent();
            }
            else if (Logos != null && Logos.Any())
            {
                builder.OpenElement(404, "div");
                builder.AddAttribute(405, "class", "d-flex gap-3");
                builder.OpenElement(406, "small");
                builder.AddAttribute(407, "class", "text-muted");
                builder.AddContent(408, "Total: ");
                builder.AddContent(409, Logos.Count);
                builder.CloseElement();
                // A total of exactly 1500 is taken to mean the results were cut off at that cap,
                // so the note is added.
                if (Logos.Count == 1500)
                {
                    builder.AddMarkupContent(410, "<small class=\"text-muted\">Search results capped at 1500 entries.</small>");
                }
                builder.CloseElement();

                foreach (var logo in Logos)
                {
                    // The heading keeps only the text before the last dash: "AB-CD-EF" shows
                    // "AB-CD". With no dash, LastIndexOf gives -1 and the whole description is
                    // shown.
                    var dashIndex = logo.MaterialDescription.LastIndexOf('-');
                    builder.OpenElement(411, "div");
                    builder.AddAttribute(412, "class", "row mb-2");

                    builder.OpenElement(413, "div");
                    builder.AddAttribute(414, "class", "col-xl-3 col-lg-4 col-md-6 col-4");
                    builder.OpenElement(415, "a");
                    // The thumbnail links to the same file under /emb_trueviews/, opened in a new
                    // tab.
                    builder.AddAttribute(416, "href", "/emb_trueviews/" + logo.FileName);
                    builder.AddAttribute(417, "style", "max-width: 150px;");
                    builder.AddAttribute(418, "target", "_blank");
                    builder.OpenElement(419, "img");
                    builder.AddAttribute(420, "src", "/emb_trueviews/" + logo.FileName);
                    builder.AddAttribute(421, "style", "max-width: 150px;");
                    builder.AddAttribute(422, "alt", logo.MaterialDescription);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(423, "div");
                    builder.AddAttribute(424, "class", "col-xl-9 col-lg-8 col-md-6 col-8 d-flex flex-column");
                    builder.OpenElement(425, "h6");
                    builder.AddAttribute(426, "class", "fw-bold");
                    builder.AddContent(427, dashIndex >= 0 ? logo.MaterialDescription.Substring(0, dashIndex) : logo.MaterialDescription);
                    builder.CloseElement();
                    builder.OpenElement(428, "small");
                    builder.AddContent(429, "Reference Number: ");
                    builder.AddContent(430, logo.MaterialNumber);
                    builder.CloseElement();
                    // The Account line is added only when the logo has a customer number.
                    if (logo.CustomerNumber.HasValue)
                    {
                        builder.OpenElement(431, "small");
                        builder.AddContent(432, "Account: ");
                        builder.AddContent(433, logo.CustomerNumber);
                        builder.CloseElement();
                    }
                    builder.OpenElement(434, "small");
                    builder.AddContent(435, "Stitch Count: ");
                    builder.AddContent(436, logo.StitchCount);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            else if (Logos != null)
            {
                builder.AddMarkupContent(437, "<span>No embroidery files found for search.</span>");
            }
            builder.CloseElement();
        }
        #endregion Rendering

        /// <summary>
        /// Copies the account number into the form so it carries into later searches, marks the
        /// account as selected and awaits its logos. StateHasChanged then redraws with the results,
        /// since GetLogosForSAPAccountAsync does not call it.
        /// </summary>
        private async Task SetSAPAccountAsync(OrderAccount SAPAccount)
        {
            Form.AccountNumber = SAPAccount.Number;
            SelectedSAPAccount = SAPAccount;

            // Get account specific logos
            await GetLogosForSAPAccountAsync(SAPAccount);

            StateHasChanged();
        }

        /// <summary>
        /// Loads the accounts whose names start with the picked character, sorted by Name. A null
        /// body becomes an empty list, and a non-success status leaves SAPAccounts as it was. The
        /// early return still passes through finally, so the flag is reset and a render is queued
        /// even when no request was made.
        /// </summary>
        private async Task GetSAPAccountsAsync(int? UserAccountID)
        {
            try
            {
                if (!UserAccountID.HasValue)
                {
                    return;
                }

                SAPAccountsAreLoading = true;

                // The character comes from the property, not the parameter. The parameter only
                // decides whether the request is made.
                var requestResponse = await httpClient.GetAsync($"/api/orders/accountlist?firstCharacter={SAPAccountFirstCharacterFilter}");
                if (requestResponse.IsSuccessStatusCode)
                {
                    var accounts = await requestResponse.Content.ReadFromJsonAsync<List<OrderAccount>>();
                    SAPAccounts = accounts?.OrderBy(x => x.Name).ToList() ?? new List<OrderAccount>();
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                SAPAccountsAreLoading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Clears the selected account because these results come from the typed fields, not a
        /// clicked row. Each field is escaped, so "A&amp;B" is sent as "A%26B" and cannot split the
        /// query. A non-success status leaves the previous Logos in place.
        /// </summary>
        private async Task GetLogosForSearchAsync()
        {
            try
            {
                LogosAreLoading = true;
                SelectedSAPAccount = null;
                var requestResponse = await httpClient.GetAsync($"/api/SAPAccount/Logos?SAPAccountNumber={Uri.EscapeDataString(Form.AccountNumber ?? string.Empty)}&LogoNumber={Uri.EscapeDataString(Form.LogoNumber ?? string.Empty)}&LogoDescription={Uri.EscapeDataString(Form.LogoDescription ?? string.Empty)}");
                if (requestResponse.IsSuccessStatusCode)
                {
                    var logos = await requestResponse.Content.ReadFromJsonAsync<List<SAPAccountLogo>>();
                    Logos = logos;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                LogosAreLoading = false;
            }
        }

        /// <summary>
        /// Requests only by the account's number, inserted unescaped. It does not call
        /// StateHasChanged; SetSAPAccountAsync does that after awaiting it.
        /// </summary>
        private async Task GetLogosForSAPAccountAsync(OrderAccount SAPAccount)
        {
            try
            {
                LogosAreLoading = true;
                var requestResponse = await httpClient.GetAsync($"/api/SAPAccount/Logos?SAPAccountNumber={SAPAccount.Number}");
                if (requestResponse.IsSuccessStatusCode)
                {
                    var logos = await requestResponse.Content.ReadFromJsonAsync<List<SAPAccountLogo>>();
                    Logos = logos;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                LogosAreLoading = false;
            }
        }

        /// <summary>
        /// The characters are set before the first await. The first render happens while the
        /// account request is pending, so it shows the picker options and the loading spinner.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Alphanumerics = "abcdefghijklmnopqrstuvwxyz123456789".ToList();
            await GetSAPAccountsAsync(appState.CustomerAccountState.AccountID);
        }
    }
}
