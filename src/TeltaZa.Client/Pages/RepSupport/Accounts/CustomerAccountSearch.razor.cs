/*
 * Lets users who meet the "AtLeastSalesRepresentative" policy search accounts by number and name,
 * page through the results, and manage each result's child logins. The render tree is built by
 * hand: BuildRenderTree wraps BuildSearchPage in an AuthorizeView, and that method renders the
 * form plus, once results exist, a table with a TableNav above and below it. Both a valid submit
 * and a page click go through HandleSearchSubmit, which cancels any earlier search and calls
 * SearchSAPAccountsAsync to GET account/search/sap and replace Result. OnInitializedAsync first
 * appends the extra table columns, then subscribes to the shared customer-account event and runs
 * the first search. DisposeAsync removes that subscription.
 */
using TeltaZa.Client.Code;
using TeltaZa.Client.Pages.Manage.Accounts.Components;
using TeltaZa.Client.Shared;
using TeltaZa.Client.Shared.Table;
using TeltaZa.Shared.Models.Account;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;
using System.Text.Json;

namespace TeltaZa.Client.Pages.RepSupport.Accounts
{
    [Route("/Reptools/Account/Search")]
    public class CustomerAccountSearch : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Reassigned from appState.CustomerAccountState by UpdateCustomerAccountState each time
        /// the shared state raises OnCustomerAccountChanged.
        /// </summary>
        private CustomerAccountState UserState = null!;
        /// <summary>
        /// Set to null at the start of every search in SearchSAPAccountsAsync.
        /// </summary>
        private PWResetResult PasswordResetResult = null!;
        /// <summary>
        /// Null until the first search. HandleSearchSubmit cancels the current source and replaces
        /// it, so only the latest search holds an uncanceled token.
        /// </summary>
        private CancellationTokenSource cancelTokenSource = null!;
        /// <summary>
        /// True from the start of SearchSAPAccountsAsync until its finally block. While it is true,
        /// BuildSearchPage shows a spinner in place of the results table, even if older results
        /// exist.
        /// </summary>
        private bool AccountsAreLoading = false;
        /// <summary>
        /// Flipped by the checkbox in the search form and read by SubtableDisplay when it filters
        /// child accounts. It is never sent to the server, so toggling it changes only what is
        /// rendered from the current Result.
        /// </summary>
        private bool ShowDeactivatedAccounts = false;

        /// <summary>
        /// Rendered as a red list under the validation summary whenever it has entries.
        /// </summary>
        private List<string> AccountNumberErrors = new List<string>();
        /// <summary>
        /// Bound to the form inputs and read when each request is built. Paging through TableNav
        /// therefore uses whatever the fields hold at that moment, not the values of the search
        /// that produced the current page.
        /// </summary>
        private SAPAccountSearchForm Form = new SAPAccountSearchForm();
        /// <summary>
        /// Options for the Rows per Page select. Form.RowsPerPage defaults to 15, which is in this
        /// list, so the select starts on a matching option.
        /// </summary>
        private readonly List<int> RowsPerPageOptions = new List<int>() { 10, 15, 25 };
        /// <summary>
        /// Starts empty so no table shows before the first response. It is replaced with an empty
        /// instance on a non-success status or a null body, which hides the table.
        /// </summary>
        private SAPAccountSearchResultsPaginated Result = new SAPAccountSearchResultsPaginated();

        /// <summary>
        /// Cascaded modal service that ShowModal uses to open the account lookup dialog.
        /// </summary>
        [CascadingParameter] public Blazored.Modal.Services.IModalService Modal { get; set; } = null!;

        #region - Layout -

        /// <summary>
        /// The Authorized fragment ignores the authentication state and delegates to
        /// BuildSearchPage. Users who fail the policy get only a HomeRedirect component.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<AuthorizeView>(0);
            __builder.AddAttribute(1, "Policy", "AtLeastSalesRepresentative");
            __builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => BuildSearchPage));
            __builder.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => __builder2 =>
            {
                __builder2.OpenComponent<HomeRedirect>(0);
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }

        private void BuildSearchPage(RenderTreeBuilder __builder2)
        {
            __builder2.OpenElement(0, "div");
            __builder2.AddAttribute(1, "class", "row");
            __builder2.OpenComponent<EditForm>(2);
            __builder2.AddAttribute(3, "Model", Form);
            // Only a submit that passes DataAnnotations validation reaches this callback. It
            // always asks for page 1, so a new query never starts on the page number of the
            // previous result.
            __builder2.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, () => HandleSearchSubmit(1)));
            // The EditContext passed to ChildContent is not used; the form markup comes from
            // BuildSearchForm.
            __builder2.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(SearchForm => BuildSearchForm));
            __builder2.CloseComponent();
            __builder2.CloseElement();

            __builder2.OpenElement(6, "div");
            __builder2.AddAttribute(7, "class", "row");
            // The loading check comes first, so existing results are hidden for as long as a
            // request is in flight.
            if (AccountsAreLoading)
            {
                __builder2.AddMarkupContent(8, "<div class=\"d-flex justify-content-center mt-4\"><div class=\"spinner-border\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></div>");
            }
            else if (Result != null && Result.Data.Any())
            {
                __builder2.OpenElement(9, "div");
                __builder2.AddAttribute(10, "class", "row my-3");
                __builder2.OpenElement(11, "div");
                __builder2.AddAttribute(12, "class", "col-12");
                // Called twice with different outer sequence numbers (13 and 27) to draw the same
                // navigation above and below the table.
                AddTableNav(__builder2, 13);
                __builder2.CloseElement();
                __builder2.CloseElement();

                __builder2.OpenElement(14, "div");
                __builder2.AddAttribute(15, "class", "row");
                // By the time this renders, Columns holds the subtable column appended in
                // OnInitializedAsync as well as the two fixed columns.
                __builder2.OpenComponent<Table<SAPAccountSearchResult>>(16);
                __builder2.AddAttribute(17, "Class", "mb-0");
                __builder2.AddAttribute(18, "Items", Result.Data);
                __builder2.AddAttribute(19, "Columns", Columns);
                __builder2.AddAttribute(20, "ShowTableSpinner", false);
                __builder2.AddAttribute(21, "IsCompact", true);
                __builder2.AddAttribute(22, "IsStriped", true);
                __builder2.CloseComponent();
                __builder2.CloseElement();

                __builder2.OpenElement(23, "div");
                __builder2.AddAttribute(24, "class", "row my-3");
                __builder2.OpenElement(25, "div");
                __builder2.AddAttribute(26, "class", "col d-flex flex-column align-items-end");
                AddTableNav(__builder2, 27);
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            __builder2.CloseElement();
        }

        private void BuildSearchForm(RenderTreeBuilder __builder3)
        {
            __builder3.OpenElement(0, "div");
            __builder3.AddAttribute(1, "class", "row");

            __builder3.OpenElement(2, "div");
            __builder3.AddAttribute(3, "class", "col-3");
            __builder3.AddMarkupContent(4, "<label for=\"number-input\" class=\"form-label form-label-sm\">Account Number</label>");
            __builder3.OpenElement(5, "input");
            __builder3.AddAttribute(6, "id", "number-input");
            __builder3.AddAttribute(7, "class", "form-control form-control-sm");
            __builder3.AddAttribute(8, "type", "text");
            __builder3.AddAttribute(9, "inputmode", "numeric");
            __builder3.AddAttribute(10, "maxlength", "10");
            // maxlength and inputmode are browser hints only. The value stays a string and is
            // URL-escaped when the request is built.
            __builder3.AddAttribute(11, "value", BindConverter.FormatValue(Form.Number));
            // The binder writes Form.Number on the change event (commit or blur), not on every
            // keystroke.
            __builder3.AddAttribute(12, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Form.Number = value, Form.Number));
            __builder3.SetUpdatesAttributeName("value");
            __builder3.CloseElement();
            __builder3.CloseElement();

            __builder3.OpenElement(13, "div");
            __builder3.AddAttribute(14, "class", "col-3");
            __builder3.AddMarkupContent(15, "<label for=\"name-input\" class=\"form-label form-label-sm\">Account Name</label>");
            __builder3.OpenElement(16, "input");
            __builder3.AddAttribute(17, "id", "name-input");
            __builder3.AddAttribute(18, "class", "form-control form-control-sm");
            __builder3.AddAttribute(19, "type", "text");
            __builder3.AddAttribute(20, "maxlength", "100");
            __builder3.AddAttribute(21, "value", BindConverter.FormatValue(Form.Name));
            __builder3.AddAttribute(22, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Form.Name = value, Form.Name));
            __builder3.SetUpdatesAttributeName("value");
            __builder3.CloseElement();
            __builder3.CloseElement();

            __builder3.OpenElement(23, "div");
            __builder3.AddAttribute(24, "class", "col-2");
            __builder3.AddMarkupContent(25, "<label for=\"rows-per-page-input\" class=\"form-label form-label-sm\">Rows per Page</label>");
            __builder3.OpenElement(26, "select");
            __builder3.AddAttribute(27, "id", "rows-per-page-input");
            __builder3.AddAttribute(28, "class", "form-select form-select-sm text-center");
            __builder3.AddAttribute(29, "value", BindConverter.FormatValue(Form.RowsPerPage));
            // The binder parses the selected option's value as an int. A change applies only to
            // the next search; the current page is not reloaded.
            __builder3.AddAttribute(30, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => Form.RowsPerPage = value, Form.RowsPerPage));
            __builder3.SetUpdatesAttributeName("value");
            foreach (int option in RowsPerPageOptions)
            {
                __builder3.OpenElement(31, "option");
                __builder3.AddAttribute(32, "value", option);
                __builder3.AddContent(33, option);
                __builder3.CloseElement();
            }
            __builder3.CloseElement();
            __builder3.CloseElement();

            __builder3.OpenElement(34, "div");
            __builder3.AddAttribute(35, "class", "col-3 d-flex flex-column align-items-center");
            __builder3.AddMarkupContent(36, "<label class=\"form-label\"></label>");
            // The only submit button in the form, so it is what triggers the EditForm's
            // OnValidSubmit.
            __builder3.AddMarkupContent(37, "<button class=\"btn btn-sm btn-primary px-3 fs-6\" type=\"submit\">Search</button>");
            __builder3.OpenElement(38, "button");
            __builder3.AddAttribute(39, "type", "button");
            __builder3.AddAttribute(40, "class", "btn btn-sm btn-link");
            // Typed as a plain button so it opens the lookup modal without submitting the form.
            __builder3.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowModal));
            __builder3.AddContent(42, "Search Accounts");
            __builder3.CloseElement();

            __builder3.OpenElement(43, "div");
            __builder3.AddAttribute(44, "class", "form-check");
            __builder3.OpenElement(45, "input");
            __builder3.AddAttribute(46, "class", "form-check-input me-1");
            __builder3.AddAttribute(47, "type", "checkbox");
            __builder3.AddAttribute(48, "id", "account-active-checkbox");
            // The handler flips the field instead of reading e.Value, so the stored state only
            // matches the box if each change event corresponds to exactly one toggle. The bool
            // return value exists only to satisfy the Func signature.
            __builder3.AddAttribute(49, "onchange", (Func<ChangeEventArgs, bool>)(e => ShowDeactivatedAccounts = !ShowDeactivatedAccounts));
            __builder3.AddAttribute(50, "checked", ShowDeactivatedAccounts);
            __builder3.CloseElement();
            __builder3.AddMarkupContent(51, "<label class=\"form-check-label\" for=\"account-active-checkbox\"><small>Show inactive accounts</small></label>");
            __builder3.CloseElement();
            __builder3.CloseElement();
            __builder3.CloseElement();

            __builder3.OpenElement(52, "div");
            __builder3.AddAttribute(53, "class", "row");
            __builder3.OpenComponent<DataAnnotationsValidator>(54);
            __builder3.CloseComponent();
            __builder3.OpenComponent<ValidationSummary>(55);
            __builder3.AddAttribute(56, "class", "m-0");
            __builder3.CloseComponent();
            // Drawn after the DataAnnotations summary so these messages appear beneath it.
            if (AccountNumberErrors.Any())
            {
                __builder3.OpenElement(57, "ul");
                foreach (string error in AccountNumberErrors)
                {
                    __builder3.OpenElement(58, "li");
                    __builder3.AddAttribute(59, "style", "color:#FF0000");
                    __builder3.AddContent(60, error);
                    __builder3.CloseElement();
                }
                __builder3.CloseElement();
            }
            __builder3.CloseElement();
        }

        private void AddTableNav(RenderTreeBuilder __builder2, int sequence)
        {
            // The region gives the inner calls their own sequence space, so both TableNav
            // instances can reuse sequence numbers 0 to 5 without clashing.
            __builder2.OpenRegion(sequence);
            __builder2.OpenComponent<TableNav>(0);
            __builder2.AddAttribute(1, "TotalRowCount", Result.NumberOfResults);
            __builder2.AddAttribute(2, "RowsPerPage", Result.RowsPerPage);
            __builder2.AddAttribute(3, "CurrentPageNumber", Result.PageNumber);
            __builder2.AddAttribute(4, "NumberOfPages", Result.NumberOfPages);
            // The Action discards the Task returned by HandleSearchSubmit. Failures still end in
            // SearchSAPAccountsAsync's catch block and finally.
            __builder2.AddAttribute(5, "OnPageClick", (Action<int>)(pageNumber => HandleSearchSubmit(pageNumber)));
            __builder2.CloseComponent();
            __builder2.CloseRegion();
        }

        #endregion

        private async Task ShowModal()
        {
            // The large size and hidden header are passed together with an empty title in the Show
            // call below.
            Blazored.Modal.ModalOptions options = new Blazored.Modal.ModalOptions
            {
                Size = Blazored.Modal.ModalSize.Large,
                OverlayCustomClass = "modal-overlay",
                HideHeader = true
            };

            // The await completes only when the lookup modal is closed, whether it was confirmed
            // or cancelled.
            Blazored.Modal.Services.ModalResult modalResult = await Modal.Show<AccountLookupModal>("", options).Result;

            if (modalResult.Confirmed)
            {
                // Form.Number changes only for a confirmed result whose Data is a
                // List<OrderAccount>. Any other outcome leaves the field as it was.
                if (modalResult.Data is List<OrderAccount> accounts)
                {
                    // Joins the chosen account numbers. For example, 100 and 200 give "100, 200",
                    // and an empty list gives "". The value is set from code, so the input's
                    // maxlength does not limit it.
                    Form.Number = string.Join(", ", accounts.Select(a => a.Number).ToArray()).TrimEnd(',').Trim();
                }
            }
        }
        /// <summary>
        /// Handler for OnCustomerAccountChanged. It is added in OnInitializedAsync and removed in
        /// DisposeAsync.
        /// </summary>
        private void UpdateCustomerAccountState()
        {
            UserState = appState.CustomerAccountState;
        }

        #region - Search -

        #region - Account Search -

        /// <summary>
        /// Cancelling the old token either aborts that search's HTTP call, which its catch block
        /// swallows, or makes it return at its IsCancellationRequested check. The newer search then
        /// owns Result.
        /// </summary>
        private async Task HandleSearchSubmit(int PageNumber)
        {
            if (cancelTokenSource != null)
            {
                cancelTokenSource.Cancel();
            }
            cancelTokenSource = new CancellationTokenSource();
            await SearchSAPAccountsAsync(PageNumber, cancelTokenSource.Token);

        }

        private async Task SearchSAPAccountsAsync(int PageNumber, CancellationToken CancelToken)
        {
            // The flag is set and a render requested before the first await, so the spinner shows
            // while the request is pending.
            AccountsAreLoading = true;
            PasswordResetResult = null!;
            StateHasChanged();
            try
            {
                //Send request
                HttpResponseMessage response = await httpClient.GetAsync($"account/search/sap?SAPAccountNumber={Uri.EscapeDataString(Form.Number ?? string.Empty)}&SAPAccountName={Uri.EscapeDataString(Form.Name ?? string.Empty)}&RowsPerPage={Form.RowsPerPage}&PageNumber={PageNumber}", CancelToken);

                // The cancellation check sits inside the success branch only. A superseded search
                // that receives an error status still replaces Result with an empty instance.
                if (response.IsSuccessStatusCode)
                {
                    if (CancelToken.IsCancellationRequested)
                    {
                        // Another search request has been made since this one started;
                        // Cancel processing and allow that one to finish
                        return;
                    }
                    // ReadFromJsonAsync is called without the token, so a cancel that arrives
                    // while the body is read does not stop it. A JSON null body becomes an empty
                    // result on the next line.
                    SAPAccountSearchResultsPaginated? retrievedResult = await response.Content.ReadFromJsonAsync<SAPAccountSearchResultsPaginated>();
                    Result = retrievedResult ?? new SAPAccountSearchResultsPaginated();
                    StateHasChanged();
                }
                else
                {
                    // A non-success status clears the results without showing any message.
                    Result = new SAPAccountSearchResultsPaginated();
                }
            }
            catch (Exception)
            {
                // Every exception, cancellation included, is swallowed here. Result keeps its
                // previous value, and the finally block still runs.
                return;
            }
            finally
            {
                // Runs on every path, including the early return for a superseded search and the
                // catch block.
                AccountsAreLoading = false;
                StateHasChanged();
            }
        }

        #endregion

        #endregion
        #region - Actions -

        /// <summary>
        /// Sends the desired state in both the JSON body and the query string. For example, an
        /// active account (Disabled false) sends body true and query Disabled=True. The local flag
        /// is flipped only after a success status, on the object held in Result.Data, so the change
        /// lasts until the next search replaces Result. A failure leaves the row as it was, with no
        /// message.
        /// </summary>
        private async Task ModifyCustomerAccountStatusAsync(SAPChildAccount CustomerAccount)
        {

            // Note: we invert the statuses below as we're sending the value that will be set, not what currently is.
            StringContent content = new StringContent(JsonSerializer.Serialize(!CustomerAccount.Disabled), System.Text.Encoding.UTF8, "application/json");
            HttpResponseMessage response = await httpClient.PatchAsync($"account/{CustomerAccount.ID}/status?Disabled={!CustomerAccount.Disabled}", content);

            if (response.IsSuccessStatusCode)
            {
                CustomerAccount.Disabled = !CustomerAccount.Disabled;
                StateHasChanged();
            }
        }

        #endregion

        #region - Display Functions -

        /// <summary>
        /// The click on this wrapper has preventDefault and stopPropagation set, so pressing the
        /// toggle button does not also fire the row's OnClick navigation or follow its Href.
        /// </summary>
        private RenderFragment AccountStatusDisplay(SAPChildAccount CustomerAccount) => __builder3 =>
        {
            __builder3.OpenElement(0, "div");
            __builder3.AddEventPreventDefaultAttribute(1, "onclick", true);
            __builder3.AddEventStopPropagationAttribute(2, "onclick", true);
            // The label and the button's action both come from the current Disabled flag, so an
            // inactive row offers Activate and an active row offers Deactivate.
            if (CustomerAccount.Disabled)
            {
                __builder3.AddMarkupContent(3, "<span class=\"text-danger\">Inactive - </span>");
                __builder3.OpenElement(4, "button");
                __builder3.AddAttribute(5, "class", "btn btn-sm btn-outline-success");
                __builder3.AddAttribute(6, "type", "button");
                __builder3.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ModifyCustomerAccountStatusAsync(CustomerAccount)));
                __builder3.AddContent(8, "Activate");
                __builder3.CloseElement();
            }
            else
            {
                __builder3.AddMarkupContent(9, "<span class=\"text-success\">Active - </span>");
                __builder3.OpenElement(10, "button");
                __builder3.AddAttribute(11, "class", "btn btn-sm btn-outline-danger");
                __builder3.AddAttribute(12, "type", "button");
                __builder3.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ModifyCustomerAccountStatusAsync(CustomerAccount)));
                __builder3.AddContent(14, "Deactivate");
                __builder3.CloseElement();
            }
            __builder3.CloseElement();
        };

        /// <summary>
        /// Renders a ResetPasswordButton for the child account. Only the account ID is passed to
        /// it.
        /// </summary>
        private RenderFragment PasswordResetDisplay(SAPChildAccount Account) => __builder3 =>
        {
            __builder3.OpenComponent<ResetPasswordButton>(0);
            __builder3.AddAttribute(1, "AccountID", Account.ID);
            __builder3.CloseComponent();
        };

        /// <summary>
        /// Holds two columns from this initializer. OnInitializedAsync appends a third that renders
        /// SubtableDisplay. The list is an instance field, so the appended column does not build up
        /// across page instances.
        /// </summary>
        private readonly List<Column<SAPAccountSearchResult> >Columns = new List<Column<SAPAccountSearchResult>>()
        {
            new Column<SAPAccountSearchResult>
            {
                Label = "Account #",
                Value = result => result.SAPNumber
            },
            new Column<SAPAccountSearchResult>
            {
                Label = "Name",
                Value = result => result.Name
            },
        };

        /// <summary>
        /// After OnInitializedAsync the order is Login, Name, status toggle (inserted at index 2),
        /// then password reset. SubtableDisplay adds Edit last on its own copy.
        /// </summary>
        private readonly List<Column<SAPChildAccount>> ChildColumns = new List<Column<SAPChildAccount>>()
        {
            new Column<SAPChildAccount>
                {
                    Label = "Login",
                    Value = account => account.Login
                },
                new Column<SAPChildAccount>
                {
                    Label = "Name",
                    Value = account => account.FullName
            }
        };

        /// <summary>
        /// Builds the expandable child-login table for one search result. It runs at each render of
        /// that row, so the ShowDeactivatedAccounts filter and the derived lists are recomputed
        /// every time.
        /// </summary>
        private RenderFragment SubtableDisplay(SAPAccountSearchResult SAPAccount)
        {
            RowProps<SAPChildAccount> RowProps = new RowProps<SAPChildAccount>()
            {
                Style = "cursor:pointer;",
            };

            // Row clicks navigate in-app to the child's edit page. The SAP number and the escaped
            // SAP name travel in the query string.
            RowProps.OnClick = (SAPChildAccount childAccount) =>
            {
                navManager.NavigateTo($"/RepTools/Account/{childAccount.ID}?SAPNumber={SAPAccount.SAPNumber}&SAPName={Uri.EscapeDataString(SAPAccount.Name)}", forceLoad: false, replace: false);
            };

            // Gives each row the same URL as its OnClick, so the row also carries a real link
            // target.
            RowProps.Href = (SAPChildAccount childAccount) =>
            {
                return $"/RepTools/Account/{childAccount.ID}?SAPNumber={SAPAccount.SAPNumber}&SAPName={Uri.EscapeDataString(SAPAccount.Name)}";
            };

            // Drops disabled children unless ShowDeactivatedAccounts is set. When they are shown,
            // the 1/0 key sorted descending puts active children first. OrderByDescending is
            // stable, so children keep their original order within each group.
            List<SAPChildAccount> subtableData = SAPAccount.ChildAccounts.Where(x => !x.Disabled || ShowDeactivatedAccounts).OrderByDescending(x => x.Disabled ? 0 : 1).ToList();

            // A copy, so the Edit column added below never accumulates on the shared ChildColumns
            // across renders.
            List<Column<SAPChildAccount>> childColumns = ChildColumns.ToList();

            childColumns.Add(new Column<SAPChildAccount>()
            {
                DisplayOverride = (SAPChildAccount childAccount) => __builder4 =>
                {
                    __builder4.OpenElement(0, "a");
                    __builder4.AddAttribute(1, "href", $"/RepTools/Account/{childAccount.ID}?SAPNumber={SAPAccount.SAPNumber}&SAPName={Uri.EscapeDataString(SAPAccount.Name)}");
                    __builder4.AddContent(2, "Edit");
                    __builder4.CloseElement();
                }
            });

            // The returned fragment closes over subtableData, childColumns and RowProps as they
            // were computed in this call.
            return __builder3 =>
            {
                __builder3.OpenElement(0, "div");
                // The accordion id, the collapse target and the panel's data-bs-parent are all
                // derived from SAPNumber, which ties this button to its own panel through
                // Bootstrap's collapse attributes.
                __builder3.AddAttribute(1, "id", "collapse-" + SAPAccount.SAPNumber);
                __builder3.AddAttribute(2, "class", "accordion");
                __builder3.AddAttribute(3, "style", "min-width:400px;");
                __builder3.OpenElement(4, "div");
                __builder3.AddAttribute(5, "class", "accordion-item");
                __builder3.OpenElement(6, "h3");
                __builder3.AddAttribute(7, "class", "accordion-header");
                __builder3.OpenElement(8, "button");
                __builder3.AddAttribute(9, "class", "accordion-button collapsed px-3 py-2 text-center");
                __builder3.AddAttribute(10, "type", "button");
                __builder3.AddAttribute(11, "data-bs-toggle", "collapse");
                __builder3.AddAttribute(12, "data-bs-target", "#sap-children-" + SAPAccount.SAPNumber);
                __builder3.AddContent(13, "User Logins (");
                // The header counts all children, including disabled ones that may be hidden. For
                // example, 5 children with 2 disabled read "User Logins (5, 2 Disabled)".
                __builder3.AddContent(14, SAPAccount.ChildAccounts.Count);
                __builder3.AddContent(15, SAPAccount.ChildAccounts.Any(x => x.Disabled) ? $", {SAPAccount.ChildAccounts.Where(x => x.Disabled).Count()} Disabled" : "");
                __builder3.AddContent(16, ")");
                __builder3.CloseElement();
                __builder3.CloseElement();

                __builder3.OpenElement(17, "div");
                __builder3.AddAttribute(18, "id", "sap-children-" + SAPAccount.SAPNumber);
                __builder3.AddAttribute(19, "class", "accordion-collapse collapse");
                __builder3.AddAttribute(20, "data-bs-parent", "#collapse-" + SAPAccount.SAPNumber);
                __builder3.OpenElement(21, "div");
                __builder3.AddAttribute(22, "class", "accordion-body p-0");
                __builder3.OpenComponent<Table<SAPChildAccount>>(23);
                __builder3.AddAttribute(24, "Class", "mb-0 border-1");
                __builder3.AddAttribute(25, "Items", subtableData);
                __builder3.AddAttribute(26, "Columns", childColumns);
                __builder3.AddAttribute(27, "RowProps", RowProps);
                __builder3.AddAttribute(28, "IsCompact", true);
                __builder3.AddAttribute(29, "IsStriped", true);
                __builder3.AddAttribute(30, "Footer", (RenderFragment)(__builder4 =>
                {
                    __builder4.OpenElement(0, "tr");
                    __builder4.OpenElement(1, "td");
                    __builder4.AddAttribute(2, "class", "p-0");
                    // The span of 5 matches the five child columns: Login, Name, status, password
                    // reset and Edit.
                    __builder4.AddAttribute(3, "colspan", "5");
                    __builder4.OpenElement(4, "a");
                    __builder4.AddAttribute(5, "class", "btn btn-sm btn-primary w-100");
                    // Account ID 0 in the path opens the edit page for a new login under this SAP
                    // account.
                    __builder4.AddAttribute(6, "href", "/RepTools/Account/0?SAPNumber=" + SAPAccount.SAPNumber + "&SAPName=" + Uri.EscapeDataString(SAPAccount.Name));
                    __builder4.AddAttribute(7, "type", "button");
                    // The click handler navigates in-app, and preventDefault stops the browser
                    // from also following the href.
                    __builder4.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => navManager.NavigateTo("/RepTools/Account/0?SAPNumber=" + SAPAccount.SAPNumber + "&SAPName=" + Uri.EscapeDataString(SAPAccount.Name), forceLoad: false, replace: false)));
                    __builder4.AddEventPreventDefaultAttribute(9, "onclick", true);
                    __builder4.AddContent(10, "Create New");
                    __builder4.CloseElement();
                    __builder4.CloseElement();
                    __builder4.CloseElement();
                }));
                __builder3.CloseComponent();
                __builder3.CloseElement();
                __builder3.CloseElement();
                __builder3.CloseElement();
                __builder3.CloseElement();
            };
        }
        #endregion

        #region - Lifecycle -

        /// <summary>
        /// The columns are added before the first search, so the table's first render already has
        /// them. Insert at index 2 assumes ChildColumns still holds only its two initial entries.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Columns.Add(new Column<SAPAccountSearchResult>()
            {
                Label = "",
                Class = "p-0",
                DisplayOverride = SubtableDisplay
            });

            //Add these at start of init to get proper order.
            ChildColumns.Insert(2, new Column<SAPChildAccount>()
            {
                HeaderClass = "text-center",
                DisplayOverride = AccountStatusDisplay
            });

            ChildColumns.Add(new Column<SAPChildAccount>()
            {
                DisplayOverride = PasswordResetDisplay
            });

            // Subscribing lets UserState follow the shared customer-account state. DisposeAsync
            // must remove this handler again.
            appState.CustomerAccountState.OnCustomerAccountChanged += UpdateCustomerAccountState;

            //Get initial accounts
            await HandleSearchSubmit(1);
        }
        #endregion

        #region - Dispose -
        /// <summary>
        /// Removes the handler added in OnInitializedAsync, so the shared AppState stops calling
        /// into a disposed page. No search is cancelled here.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            appState.CustomerAccountState.OnCustomerAccountChanged -= UpdateCustomerAccountState;
        }
        #endregion

        #region - Services -

        [Inject] private NavigationManager navManager { get; set; } = null!;
        /// <summary>
        /// Supplies the shared CustomerAccountState whose change event this page subscribes to.
        /// </summary>
        [Inject] private AppState appState { get; set; } = null!;
        [Inject] private HttpClient httpClient { get; set; } = null!;
        #endregion

        /// <summary>
        /// The empty-string defaults mean the first request sends empty number and name parameters
        /// with 15 rows per page.
        /// </summary>
        internal class SAPAccountSearchForm
        {
            public string Number { get; set; } = string.Empty;
            public string Name { get; set; } = string.Empty;
            public int RowsPerPage { get; set; } = 15;
        }

        private class PWResetResult
        {
            public int AccountID { get; set; }
            public bool Successful { get; set; }
        }
    }
}
