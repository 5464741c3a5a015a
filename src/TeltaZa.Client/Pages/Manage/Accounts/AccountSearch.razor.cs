/*
 * Renders an admin page where staff filter accounts by text fields, user type and login state,
 * then open a result by clicking its row. On init it loads the user-type list from "account/types"
 * and wires the row click to navigation. Each Search submit sends the form as a query to
 * "account/search" and replaces the shown results. One instance's fields (form, results, loading
 * flag, error list) are shared by the render methods and the handlers, and each re-render redraws
 * the form, spinner or table, and errors from them.
 */
using TeltaZa.Client.Shared.Table;
using TeltaZa.Shared.Models.Account;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using TeltaZa.Client.Pages.Manage.Shared;

namespace TeltaZa.Client.Pages.Manage.Accounts
{
    [Layout(typeof(AdminLayout))]
    [Route("/Manage/Account/Search")]
    public class AccountSearch : ComponentBase
    {
        [Inject] private NavigationManager navManager { get; set; }
        [Inject] private HttpClient httpClient { get; set; }

               /// <summary>
               /// Bootstrap column layout shared by every filter field and the "Show" group, so
               /// they line up as equal columns in one row.
               /// </summary>
               private const string FieldClass = "col-lg-2 col-md-3 d-flex flex-column justify-content-end py-3";

               /// <summary>
               /// Static fragments for the Status column, built once and reused for every row
               /// instead of allocating markup per item.
               /// </summary>
               private static readonly RenderFragment ActiveStatus = builder => builder.AddMarkupContent(0, "<div style=\"color:green;\">Active</div>");
               private static readonly RenderFragment InactiveStatusBadge = builder => builder.AddMarkupContent(0, "<div style=\"color:red;\">Inactive</div> ");

               AccountSearchForm? Form = new AccountSearchForm();
               /// <summary>
               /// Columns for the results table; the first four show the text of a property, while
               /// Status uses DisplayOverride to pick a colored fragment, so an account with
               /// Disabled false shows green "Active".
               /// </summary>
               List<Column<AccountSearchResult>> Columns = new()
               {
                     new Column<AccountSearchResult>() {Label = "Login", Class = "text-wrap", Value = item => item.Login },
                     new Column<AccountSearchResult>() {Label = "Name", Class = "text-wrap", Value = item => item.Name},
                     new Column<AccountSearchResult>() {Label = "Contact", Class = "text-wrap", Value = item => item.Contact},
                     new Column<AccountSearchResult>() {Label = "Type", Value = item => item.Type},
                     new Column<AccountSearchResult>() {Label = "Status", DisplayOverride = (item) => !item.Disabled ? ActiveStatus : InactiveStatusBadge}
               };

               /// <summary>
               /// Only the cursor style is set here; OnClick is filled in during
               /// OnInitializedAsync, where it can use the injected NavigationManager.
               /// </summary>
               RowProps<AccountSearchResult?> RowProps = new RowProps<AccountSearchResult?>
               {
                     Style = "cursor:pointer;"
               };
                      
               bool AccountsAreLoading = false;
               List<string> PageErrors = new List<string>();
               List<ExtranetAccountType> UserTypes = new List<ExtranetAccountType>();
               List<AccountSearchResult> Results = new List<AccountSearchResult>();

               /// <summary>
               /// True when all six text criteria are null or empty; UserType and LoginState are
               /// not counted, so picking only a user type still leaves the Search button disabled.
               /// </summary>
               private bool SearchIsEmpty =>
                     string.IsNullOrEmpty(Form.Login) && string.IsNullOrEmpty(Form.AccountName) && string.IsNullOrEmpty(Form.Email) && string.IsNullOrEmpty(Form.SAPNumber) && string.IsNullOrEmpty(Form.RewardsID) && string.IsNullOrEmpty(Form.AccountID);

               protected override void BuildRenderTree(RenderTreeBuilder builder)
               {
                     builder.OpenElement(0, "div");
                     builder.AddAttribute(1, "class", "mt-5 row");
                     builder.OpenElement(2, "div");
                     builder.AddAttribute(3, "class", "col-12");
                     builder.OpenComponent<EditForm>(4);
                     builder.AddAttribute(5, "Model", Form);
                     builder.AddAttribute(6, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, HandleSearchSubmit));
                     // The lambda ignores the EditContext and returns BuildSearchForm as the
                     // form's child content, so the fields are rebuilt on each render from the
                     // current Form values.
                     builder.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(context => BuildSearchForm));
                     builder.CloseComponent();
                     builder.CloseElement();
                     builder.CloseElement();

                     builder.OpenElement(8, "div");
                     builder.AddAttribute(9, "class", "row");
                     // While a search is running the spinner takes the table's place; when Results
                     // is empty nothing is drawn in this row.
                     if (AccountsAreLoading)
                     {
                           builder.AddMarkupContent(10, "<div class=\"spinner-border\"></div>");
                     }
                     else if (Results != null && Results.Any())
                     {
                           builder.OpenElement(11, "div");
                           builder.AddAttribute(12, "style", "overflow-y:auto;max-height:500px;overflow-x:visible;");
                           builder.OpenComponent<Table<AccountSearchResult>>(13);
                           builder.AddAttribute(14, "Class", "w-100");
                           builder.AddAttribute(15, "Items", Results);
                           builder.AddAttribute(16, "Columns", Columns);
                           builder.AddAttribute(17, "RowProps", RowProps);
                           builder.AddAttribute(18, "Hover", true);
                           builder.AddAttribute(19, "StickyHeader", true);
                           builder.CloseComponent();
                           builder.CloseElement();
                     }
                     builder.CloseElement();

                     builder.OpenElement(20, "div");
                     builder.AddAttribute(21, "class", "row");
                     builder.OpenElement(22, "ul");
                     // Every message added by either HTTP call is listed here, below the results.
                     foreach (string error in PageErrors)
                     {
                           builder.OpenElement(23, "li");
                           builder.AddAttribute(24, "class", "alert-danger");
                           builder.AddContent(25, error);
                           builder.CloseElement();
                     }
                     builder.CloseElement();
                     builder.CloseElement();
               }

               private void BuildSearchForm(RenderTreeBuilder builder)
               {
                     builder.OpenElement(0, "div");
                     builder.AddAttribute(1, "class", "row mb-3");

                     // Each call gets its own sequence number because BuildTextField opens a
                     // region, so the 0 to 8 numbers used inside each field don't clash with each
                     // other or with the numbers in this method.
                     BuildTextField(builder, 2, "search-login", "form-label form-label fw-bold", "Login", Form.Login, value => Form.Login = value);
                     BuildTextField(builder, 3, "search-account-name", "form-label fw-bold", "Account Name", Form.AccountName, value => Form.AccountName = value);
                     BuildTextField(builder, 4, "search-email", "form-label fw-bold", "Email", Form.Email, value => Form.Email = value);
                     BuildTextField(builder, 5, "search-sap", "form-label fw-bold", "SAP Account #", Form.SAPNumber, value => Form.SAPNumber = value);
                     BuildTextField(builder, 6, "search-account-id", "form-label fw-bold", "Account ID", Form.AccountID, value => Form.AccountID = value);

                     builder.OpenElement(7, "div");
                     builder.AddAttribute(8, "class", FieldClass);
                     builder.AddMarkupContent(9, "<label for=\"search-user-type\" class=\"form-label fw-bold\"><small>User Type</small></label>");
                     builder.OpenElement(10, "select");
                     builder.AddAttribute(11, "id", "search-user-type");
                     builder.AddAttribute(12, "class", "form-select form-select-sm");
                     // Manual two-way binding: the value attribute shows Form.UserType and the
                     // onchange binder writes the chosen option back; SetUpdatesAttributeName
                     // tells the renderer that the browser changes "value" itself.
                     builder.AddAttribute(13, "value", BindConverter.FormatValue(Form.UserType));
                     builder.AddAttribute(14, "onchange", EventCallback.Factory.CreateBinder(this, value => Form.UserType = value, Form.UserType));
                     builder.SetUpdatesAttributeName("value");
                     // An empty option value stands for all types, so picking it sets
                     // Form.UserType to an empty string and Encode sends "UserType=".
                     builder.OpenElement(15, "option");
                     builder.AddAttribute(16, "value");
                     builder.AddAttribute(17, "selected");
                     builder.AddContent(18, "All User Types");
                     builder.CloseElement();
                     // The list is empty until GetUserTypesAsync finishes, so at first only "All
                     // User Types" is offered.
                     foreach (ExtranetAccountType type in UserTypes)
                     {
                           builder.OpenElement(19, "option");
                           builder.AddAttribute(20, "value", type.AccountTypeID);
                           builder.AddContent(21, type.AccountType);
                           builder.CloseElement();
                     }
                     builder.CloseElement();
                     builder.CloseElement();

                     builder.OpenElement(22, "div");
                     builder.AddAttribute(23, "class", FieldClass);
                     builder.AddMarkupContent(24, "<small class=\"fw-bold\">Show</small>");
                     builder.OpenElement(25, "div");
                     // The three radios share the name "account-state", so the browser allows only
                     // one checked; each click goes through SetSearchLoginState rather than a
                     // binder.
                     BuildLoginStateOption(builder, 26, "search-account-state-active", LoginState.Active, "Active Logins");
                     BuildLoginStateOption(builder, 27, "search-account-state-inactive", LoginState.Inactive, "Inactive Logins");
                     BuildLoginStateOption(builder, 28, "search-account-state-all", LoginState.All, "Active and Inactive Logins");
                     builder.CloseElement();
                     builder.CloseElement();

                     // The "/manage/account/0" link is matched by the AdminAccountManagement
                     // route, since Blazor routes ignore case, and passes AccountID "0".
                     builder.AddMarkupContent(29, "<div class=\"col-lg-2 col-md-3 d-flex align-items-center\"><a href=\"/manage/account/0\" class=\"btn btn-secondary\" role=\"button\">Create New</a></div>");

                     builder.OpenElement(30, "div");
                     builder.AddAttribute(31, "class", "col-lg-2 col-md-3 d-flex align-items-center mt-md-0 mt-3");
                     builder.OpenElement(32, "button");
                     builder.AddAttribute(33, "class", "btn btn-primary");
                     builder.AddAttribute(34, "type", "submit");
                     // Disabling the submit button while SearchIsEmpty holds keeps a blank search
                     // from being sent.
                     builder.AddAttribute(35, "disabled", SearchIsEmpty);
                     builder.AddContent(36, "Search");
                     builder.CloseElement();
                     builder.CloseElement();

                     builder.CloseElement();
               }

               private void BuildTextField(RenderTreeBuilder builder, int sequence, string id, string labelClass, string label, string value, Action<string> setValue)
               {
                     // The region gives this field its own sequence scope, so the fixed numbers
                     // below stay stable however many fields are built.
                     builder.OpenRegion(sequence);
                     builder.OpenElement(0, "div");
                     builder.AddAttribute(1, "class", FieldClass);
                     builder.AddMarkupContent(2, $"<label for=\"{id}\" class=\"{labelClass}\"><small>{label}</small></label>");
                     builder.OpenElement(3, "input");
                     builder.AddAttribute(4, "id", id);
                     builder.AddAttribute(5, "type", "text");
                     builder.AddAttribute(6, "class", "form-control form-control-sm");
                     builder.AddAttribute(7, "value", BindConverter.FormatValue(value));
                     // The binder closes over the value from this render and calls setValue with
                     // the new text on change, which updates the matching Form property.
                     builder.AddAttribute(8, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
                     builder.SetUpdatesAttributeName("value");
                     builder.CloseElement();
                     builder.CloseElement();
                     builder.CloseRegion();
               }

               private void BuildLoginStateOption(RenderTreeBuilder builder, int sequence, string id, LoginState state, string label)
               {
                     builder.OpenRegion(sequence);
                     builder.OpenElement(0, "div");
                     builder.AddAttribute(1, "class", "form-check");
                     builder.OpenElement(2, "input");
                     builder.AddAttribute(3, "id", id);
                     builder.AddAttribute(4, "class", "form-check-input");
                     builder.AddAttribute(5, "type", "radio");
                     builder.AddAttribute(6, "name", "account-state");
                     // Checked state comes from Form.LoginState each render, so after
                     // SetSearchLoginState re-renders, exactly the matching radio is checked.
                     builder.AddAttribute(7, "checked", Form.LoginState == state);
                     // A new closure per option captures that option's state, so clicking
                     // "Inactive Logins" calls SetSearchLoginState(LoginState.Inactive).
                     builder.AddAttribute(8, "onclick", new Action(() => SetSearchLoginState(state)));
                     builder.CloseElement();
                     builder.AddMarkupContent(9, $"<label for=\"{id}\" class=\"form-label\"><small>{label}</small></label>");
                     builder.CloseElement();
                     builder.CloseRegion();
               }

               protected override async Task OnInitializedAsync()
               {
                     // The user types must be loaded before the select can list them; on failure
                     // an empty list comes back and an error is shown.
                     UserTypes = await GetUserTypesAsync();
                     // A row click opens the account's edit page, e.g. ID 42 goes to
                     // "/manage/account/42", which the AdminAccountManagement route handles.
                     RowProps.OnClick = (account) =>
                     {
                           navManager.NavigateTo($"/manage/account/{account.ID}");
                     };
                     StateHasChanged();
               }

               private void SetSearchLoginState(LoginState state)
               {
                     Form.LoginState = state;
                     StateHasChanged();
               }

               /// <summary>
               /// Runs as the form's OnSubmit callback; the framework re-renders when the handler
               /// first yields, which shows the spinner, and again when it completes, which shows
               /// the results or error.
               /// </summary>
               private async Task HandleSearchSubmit()
               {
                     // Same test as SearchIsEmpty; with no text criteria it returns and leaves
                     // Results and PageErrors as they were.
                     if (string.IsNullOrEmpty(Form.Login) && string.IsNullOrEmpty(Form.AccountName) && string.IsNullOrEmpty(Form.Email) && string.IsNullOrEmpty(Form.SAPNumber) && string.IsNullOrEmpty(Form.RewardsID) && string.IsNullOrEmpty(Form.AccountID))
                     {
                           return;
                     }

                     AccountsAreLoading = true;
                     // Login, AccountName, SAPNumber and AccountID are trimmed and Email is sent
                     // as typed, each escaped by Encode; LoginState is written by its enum name,
                     // e.g. Login " a b&c" becomes "Login=a%20b%26c" and LoginState.All becomes
                     // "LoginState=All".
                     HttpResponseMessage response = await httpClient.GetAsync($"account/search?Login={Encode(Form.Login?.Trim())}&AccountName={Encode(Form.AccountName?.Trim())}&Email={Encode(Form.Email)}&SAPNumber={Encode(Form.SAPNumber?.Trim())}&AccountID={Encode(Form.AccountID?.Trim())}&UserType={Encode(Form.UserType)}&LoginState={Form.LoginState}");

                     if (!response.IsSuccessStatusCode)
                     {
                           // On a failed status the old results are cleared and the loading flag
                           // reset, so the page shows no table, only the added error.
                           PageErrors.Add("Error in fetching searched accounts.");
                           Results = new List<AccountSearchResult>();
                           AccountsAreLoading = false;
                           return;
                     }

                     var accounts = await response.Content.ReadFromJsonAsync<List<AccountSearchResult>>();
                     // A null JSON body is treated as no results, so Results is never null after a
                     // completed search.
                     Results = accounts ?? new List<AccountSearchResult>();
                     AccountsAreLoading = false;
               }

               /// <summary>
               /// Null becomes an empty string, so every parameter is always present in the query,
               /// e.g. a null Email gives "Email=".
               /// </summary>
               private static string Encode(string? value) => Uri.EscapeDataString(value ?? string.Empty);


               /// <summary>
               /// Returns the account types for the filter select, or an empty list on a failed
               /// status or null body; a failure also adds a page error.
               /// </summary>
               private async Task<List<ExtranetAccountType>> GetUserTypesAsync()
               {

                     HttpResponseMessage response = await httpClient.GetAsync("account/types");

                     if (response.IsSuccessStatusCode)
                     {
                           return (await response.Content.ReadFromJsonAsync<List<ExtranetAccountType>>()) ?? new List<ExtranetAccountType>();
                     }
                     else
                     {
                           PageErrors.Add("Error in loading account types.");
                           return new List<ExtranetAccountType>();
                     }
               }
        }
    }
