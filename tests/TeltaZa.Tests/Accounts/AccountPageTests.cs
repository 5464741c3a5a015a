/*
 * Tests of the account pages. Each test renders a client page against a server built for one role
 * (admin, customer or sales rep) and drives it with bUnit changes, clicks and submits. Checks read
 * the rendered markup and also the server's CoreStore, reached through ctx.Server.Get, to confirm
 * that what a page shows was also saved. RenderNewLogin submits a filled new-login form and leaves
 * each caller to wait for its own outcome.
 */
using ApiServer.Store;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TeltaZa.Client.Pages.Manage.Accounts;
using TeltaZa.Client.Pages.RepSupport.Accounts;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.Accounts;

public class AccountPageTests
{
    [Fact]
    public async Task AdminSearchByNameFindsTheSeededCustomer()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var page = ctx.RenderPage<AccountSearch>();

        // Waiting for Customer to appear in the user-type field first means the page has loaded
        // before the name is typed and the form submitted.
        page.Until(() => Assert.Contains("Customer", page.Find("#search-user-type").TextContent));
        page.Act(() => page.Find("#search-account-name").Change("casey"));
        page.Act(() => page.Find("form").Submit());

        // The lowercase term casey must match exactly one row, whose text contains customer;
        // clicking that row opens the admin page for account 1003.
        page.Until(() => Assert.Contains("customer", Assert.Single(page.FindAll("tbody tr")).TextContent));
        page.Act(() => page.Find("tbody tr").Click());
        page.Until(() => Assert.EndsWith("/manage/account/1003", ctx.Services.GetRequiredService<NavigationManager>().Uri));
    }

    [Fact]
    public async Task AdminEditsThePhoneAndSAPAccountsAndTheChangeIsSavedAndLogged()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var page = ctx.RenderPage<AdminAccountManagement>(new Dictionary<string, object?> { ["AccountID"] = "1003" });

        page.Until(() => Assert.Contains("206-555-0133", page.Markup));
        page.Act(() => page.Find("button:contains('Edit')").Click());
        page.Act(() => page.Find("#phone-input").Change("206-555-9999"));
        // Two unsaved rows: removing one must leave the other (both have record id 0).
        foreach (var number in new[] { "200200", "12345" })
        {
            // The input with maxlength 10 is the SAP number entry, sized for ten-digit SAP
            // numbers.
            page.Act(() => page.Find("input[maxlength='10']").Change(number));
            page.Act(() => page.Find("button:contains('Add')").Click());
        }
        // Clicking the last Remove button drops 12345, the row added last, so only 200200 should
        // reach the save.
        page.Act(() => page.FindAll("button:contains('Remove')").Last().Click());
        page.Act(() => page.Find("form").Submit());

        var core = ctx.Server.Get<CoreStore>();
        page.Until(() => Assert.Contains("Edited", page.Find(".mt-5 table").TextContent));
        var login = core.FindAccount(1003)!;
        Assert.Equal("206-555-9999", login.Phone);
        // The typed 200200 is expected back padded with four leading zeros to ten digits,
        // 0000200200, after the existing 0000100100.
        Assert.Equal(new[] { "0000100100", "0000200200" }, login.CustomerAccounts.Select(a => a.SAPCustomerNumber));
        // The newest change-log entry must be an Edited one whose actor is 1001, the id this test
        // expects for the signed-in admin.
        Assert.Equal(("Edited", 1001), (login.ChangeLog.Last().Action, login.ChangeLog.Last().ActorAccountID));
    }

    [Fact]
    public async Task AdminCancelDropsAnAddedSAPAccountAndTheNextEditIsStillValidated()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var page = ctx.RenderPage<AdminAccountManagement>(new Dictionary<string, object?> { ["AccountID"] = "1003" });

        page.Until(() => Assert.Contains("206-555-0133", page.Markup));
        page.Act(() => page.Find("button:contains('Edit')").Click());
        page.Act(() => page.Find("input[maxlength='10']").Change("100101"));
        page.Act(() => page.Find("button:contains('Add')").Click());
        page.Act(() => page.Find("button:contains('Cancel')").Click());
        // After Cancel only the seeded SAP account is left in the list, shown without its leading
        // zeros as 100100.
        Assert.Equal(new[] { "100100" }, page.FindAll(".list-group.mt-3 tbody tr td:first-child").Select(td => td.TextContent));

        // The Cancel replaced the form object: the next edit must still check it.
        page.Act(() => page.Find("button:contains('Edit')").Click());
        // Clearing the required first name must block the save, so the message appears and the
        // stored FirstName stays Casey.
        page.Act(() => page.Find("#first-name-input").Change(""));
        page.Act(() => page.Find("form").Submit());
        page.Until(() => Assert.Contains("The FirstName field is required.", page.Find(".validation-message").TextContent));
        Assert.Equal("Casey", ctx.Server.Get<CoreStore>().FindAccount(1003)!.FirstName);
    }

    [Fact]
    public async Task CustomerOpeningAnotherAccountIsSentHome()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        // The URI is set to the other customer's account first, so the later check at the root
        // proves that the page itself navigated away.
        navigation.NavigateTo("/User/Account/1002");
        var page = ctx.RenderPage<CustomerAccountManagement>(new Dictionary<string, object?> { ["AccountID"] = "1002" });

        page.Until(() => Assert.Equal("http://localhost/", navigation.Uri));
    }

    [Fact]
    public async Task RepDeactivatesReactivatesAndEditsACustomerLogin()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.SalesRep);
        var page = ctx.RenderPage<CustomerAccountSearch>();
        var login = ctx.Server.Get<CoreStore>().FindAccount(1003)!;

        // The heading counts the account's logins; after Deactivate it also counts the disabled
        // ones, 1 of 1.
        page.Until(() => Assert.Contains("User Logins (1)", page.Markup));
        page.Act(() => page.Find("button:contains('Deactivate')").Click());
        page.Until(() => Assert.True(login.Disabled));
        page.Until(() => Assert.Contains("User Logins (1, 1 Disabled)", page.Markup));
        page.Act(() => page.Find("#account-active-checkbox").Change(true));
        page.Act(() => page.Find("button:contains('Activate')").Click());

        page.Until(() => Assert.False(login.Disabled));
        // Each toggle is expected to add one change-log entry, in the order the buttons were
        // clicked.
        page.Until(() => Assert.Equal(new[] { "Deactivate", "Activate" }, login.ChangeLog.Select(l => l.Action)));

        // The login's row opens it under the account it is listed under, whose name a save keeps.
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        page.Act(() => page.Find("#sap-children-0000100100 tbody tr").Click());
        // The query carries the SAP number and its URL-encoded name, and the save below is
        // expected to set the login's Name from that SAPName.
        page.Until(() => Assert.EndsWith("/RepTools/Account/1003?SAPNumber=0000100100&SAPName=Northwind%20Screen%20Works", navigation.Uri));
        var edit = ctx.RenderPage<AccountManagement>(new Dictionary<string, object?> { ["AccountID"] = "1003" });
        edit.Act(() => edit.Find("button:contains('Edit')").Click());
        edit.Act(() => edit.Find("form").Submit());
        edit.Until(() => Assert.Equal("Northwind Screen Works", login.Name));
    }

    private static IRenderedComponent<Blazored.Modal.CascadingBlazoredModal> RenderNewLogin(ClientHarness ctx, string sapNumber, string email)
    {
        // AccountID 0 opens the page for a new login; the query gives the SAP account it is
        // created under and the name it takes. The form is submitted without waiting, so each
        // caller waits for the result it expects.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo($"/Reptools/Account/0?SAPNumber={sapNumber}&SAPName=Maple%20Promo%20Ltd");
        var page = ctx.RenderPage<AccountManagement>(new Dictionary<string, object?> { ["AccountID"] = "0" });
        page.WaitForElement("#login-input", PageSteps.Wait);
        page.Act(() => page.Find("#first-name-input").Change("Morgan"));
        page.Act(() => page.Find("#last-name-input").Change("Maple"));
        page.Act(() => page.Find("#login-input").Change("morgan"));
        page.Act(() => page.Find("#email-input").Change(email));
        page.Act(() => page.Find("form").Submit());
        return page;
    }

    [Fact]
    public async Task RepCreatesALoginForOneOfItsSAPAccounts()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.SalesRep);
        var page = RenderNewLogin(ctx, "200200", "morgan@maple.test");

        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        // A successful create moves to the new login's page; 1004 follows the three logins the
        // store starts with.
        page.Until(() => Assert.EndsWith("/RepTools/Account/1004", navigation.Uri));
        var login = ctx.Server.Get<CoreStore>().FindAccount(1004)!;
        Assert.Equal(("morgan", "Maple Promo Ltd", "Customer"), (login.Login, login.Name, login.Role));
        // The rep passed 200200, which is expected to be stored padded to 0000200200.
        Assert.Equal("0000200200", Assert.Single(login.CustomerAccounts).SAPCustomerNumber);
        Assert.Equal("Create", Assert.Single(login.ChangeLog).Action);
    }

    [Fact]
    public async Task CreatingALoginWithATakenEmailIsRefused()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.SalesRep);
        // The padded form 0000200200 names the same SAP account as 200200; the email is expected
        // to belong to an existing login, so the create must be refused.
        var page = RenderNewLogin(ctx, "0000200200", "Casey@Northwind.test");

        page.Until(() => Assert.Contains("Email is already taken. Please provide a different email address.", page.Markup));
        // Three logins means the refused create added nothing.
        Assert.Equal(3, ctx.Server.Get<CoreStore>().Logins.Count);

        // A free email but no last name: the form's own message shows once the checks are done.
        page.Act(() => page.Find("#email-input").Change("morgan@maple.test"));
        page.Act(() => page.Find("#last-name-input").Change(""));
        page.Act(() => page.Find("form").Submit());
        // Only the form's required-field message should show, with the earlier taken-email message
        // gone.
        page.Until(() => Assert.Contains("The LastName field is required.", page.Find(".validation-message").TextContent));
        Assert.DoesNotContain("already taken", page.Markup);
        Assert.Equal(3, ctx.Server.Get<CoreStore>().Logins.Count);
    }
}
