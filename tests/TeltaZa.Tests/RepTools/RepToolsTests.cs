/*
 * Drives each rep support page through a client harness signed in as the sales rep login, then
 * checks what the page renders against data read directly from the running server's stores. Each
 * test builds its own harness, so anything a test writes to a store, such as a mailed document or
 * a program request, is seen only by that test. Every test follows the same pattern: render the
 * page, wait for its data to load, act on inputs and forms inside cut.Act, and poll with
 * cut.Until, because the page's server calls finish after the render that started them.
 */
using System.Text;
using ApiServer.Store;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TeltaZa.Client.Pages.RepSupport;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;
using YoY = TeltaZa.Client.Pages.RepSupport.CustomerSalesReport.Index;

namespace TeltaZa.Tests.RepTools;

/// <summary>The rep tools, signed in as the seeded sales rep (rep SAP number 0000900001).</summary>
public class RepToolsTests
{
    [Fact]
    public async Task DailyReportOfASeededDayListsAndSumsThatDaysOrders()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.SalesRep);
        // DateTime.Today has no time part, so only orders whose EntryDate is exactly midnight of
        // that day match; the expected list is whatever the store holds for that date.
        var day = DateTime.Today.AddDays(-75);
        var expected = ctx.Server.Get<OrderStore>().SapOrders.Where(o => o.EntryDate == day).ToList();
        var cut = ctx.RenderPage<TeltaZa.Client.Pages.RepSupport.DailyOrderReport.Index>();
        // Waits until the rep selector has loaded the signed-in rep's option, so the form is
        // filled only after the page's first data has arrived.
        cut.WaitForElement(".select-search option[value='0000900001']", PageSteps.Wait);

        // The date is typed in the yyyy-MM-dd form that an HTML date input takes.
        cut.Act(() => cut.Find("#report-date-input").Change(day.ToString("yyyy-MM-dd")));
        cut.Act(() => cut.Find("form").Submit());

        cut.Until(() => Assert.Contains("Daily Orders Report - Riley Rep (900001)", cut.Markup));
        // Assert.Equal compares sequences, so the order links must match the store's orders one
        // for one and in the same order.
        Assert.Equal(expected.Select(o => "/orderdetail/" + o.OrderNumber), cut.FindAll("a[href^='/orderdetail/']").Select(a => a.GetAttribute("href")));
        // The amount uses the format 0.##, so a sum of 1234.50 is expected as 1234.5 and a sum of
        // 1234.00 as 1234.
        Assert.Contains($"{expected.Sum(o => o.Units)} Units | ${expected.Sum(o => o.Lines.Sum(l => l.Amount)):0.##}", cut.Markup);
    }

    [Fact]
    public async Task LogoSearchByNumberShowsThatLogo()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.SalesRep);
        var cut = ctx.RenderPage<TeltaZa.Client.Pages.RepSupport.LogoSearch.Index>();
        // Waiting for the initial list shows the page has finished its first load before the
        // number search is submitted.
        cut.WaitForElement(".list-group button", PageSteps.Wait);

        cut.Act(() => cut.Find("#logo-number-input").Change("400102"));
        cut.Act(() => cut.Find("form").Submit());

        // Total: 1 confirms the number search narrowed the list to a single logo before its
        // details are read.
        cut.Until(() => Assert.Contains("Total: 1", cut.Markup));
        Assert.Equal("Northwind anchor crest", cut.Find("h6.fw-bold").TextContent);
        Assert.Equal("/emb_trueviews/400102.png", cut.Find("img[src^='/emb_trueviews/']").GetAttribute("src"));
        Assert.Contains("Stitch Count: 11850", cut.Markup);
    }

    [Fact]
    public async Task InvoiceRequestMailsTheAccountsDocumentsAndRefusesAnotherAccounts()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.SalesRep);
        var cut = ctx.RenderPage<InvoiceRequest>();
        cut.Act(() => cut.Find("input[placeholder='Customer Number']").Change("100100"));
        // 0090001004 is an invoice of Maple Promo (0000200200).
        cut.Act(() => cut.Find("input[placeholder^='Document']").Change("90001001,90001004"));
        cut.Act(() => cut.Find("#button-addon2").Click());

        // One document from another account rejects the whole request: nothing is mailed, even
        // though 90001001 is valid on its own.
        cut.Until(() => Assert.Contains("not a valid customer number and billing document number combination", cut.Markup));
        Assert.Empty(ctx.Server.Get<RepToolsStore>().DocumentMails);

        cut.Act(() => cut.Find("input[placeholder^='Document']").Change("90001001,90001003"));
        cut.Act(() => cut.Find("#button-addon2").Click());
        cut.Until(() => Assert.Contains("sent to casey@northwind.test", cut.Markup));
        // Numbers typed without leading zeros are recorded padded to ten digits, so 90001001
        // becomes 0090001001; Assert.Single also shows the rejected attempt added no mail.
        Assert.Equal(new[] { "0090001001", "0090001003" }, Assert.Single(ctx.Server.Get<RepToolsStore>().DocumentMails).Documents);
    }

    [Fact]
    public async Task LookupOfAWebReferenceOpensItsCartsOrderSummary()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.SalesRep);
        var cut = ctx.RenderPage<OrderEntryLookup>();
        cut.Act(() => cut.Find("#order-entry-lookup-input").Change("WX1001"));
        cut.Act(() => cut.Find("button.btn-primary").Click());

        var nav = ctx.Services.GetRequiredService<NavigationManager>();
        // The lookup navigates instead of rendering a result, so the check reads the
        // NavigationManager's URI, where the web reference resolves to summary 5001.
        cut.Until(() => Assert.EndsWith("/OrderSummary/5001", nav.Uri));
    }

    [Fact]
    public async Task ProgramRequestFailsWithoutRequestorShowingTheContactThenIsRecorded()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.SalesRep);
        var cut = ctx.RenderPage<TeltaZa.Client.Pages.RepSupport.ProgramRequestForm.Index>();
        // A count of 2 means both the account option and the rep option are present before the
        // first submit.
        cut.Until(() => Assert.Equal(2, cut.FindAll(".select-search option[value='0000200200'], .select-search option[value='0000900001']").Count));
        // Submitting without a requestor name fails, and the page then shows a mailto link to the
        // configured contact.
        cut.Act(() => cut.Find("form").Submit());
        // The contact is read from the harness configuration, so the expected link follows
        // whatever address is configured.
        var contact = ctx.Services.GetRequiredService<IConfiguration>()["ProgramRequestContactEmail"];
        cut.Until(() => Assert.Contains("mailto:" + contact, cut.Markup));

        cut.Act(() => cut.Find("#pr-requestor-name-input").Change("Riley Rep"));
        cut.Act(() => cut.Find("#add-style-input").Input("MCD10010"));
        cut.Act(() => cut.Find("#add-style-btn").Click());
        cut.Act(() => cut.Find("form").Submit());

        cut.Until(() => Assert.Contains("Program Request submitted.", cut.Markup));
        var request = Assert.Single(ctx.Server.Get<RepToolsStore>().ProgramRequests);
        // The test never picks a rep or an account, so these values come from what the page
        // preselected; the tuple checks all three values in one assertion.
        Assert.Equal(("0000900001", "0000200200", "MCD10010"), (request.SalesRep!.SAPAccountNumber, request.SAPAccount!.SAPNumber, Assert.Single(request.Styles)));
    }

    [Fact]
    public async Task YoYListsTheRepsAccountsAndTheModalShowsTheirYearlyTotalsAndExportsThePdf()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.SalesRep);
        // The modal's JS module is mocked in Loose mode, so calls that were not set up return
        // defaults and saveAsFile is only recorded.
        var module = ctx.JSInterop.SetupModule("./Pages/RepSupport/CustomerSalesReport/DetailedGraphModal.razor.js");
        module.Mode = JSRuntimeMode.Loose;
        // The expected rows are the names of the accounts on the rep's access list, sorted, and
        // the table must list them in that order.
        var accounts = ctx.Server.Get<CoreStore>().SAPAccounts.Where(a => a.AccessListKey == "0000900001").Select(a => a.AccountName).Order();
        var cut = ctx.RenderPage<YoY>();

        cut.Until(() => Assert.Equal(accounts, cut.FindAll("tbody tr td:first-child").Select(td => td.TextContent.Trim())));
        // More than one row contains the account name, so the row without Store 2 is chosen.
        cut.Act(() => cut.FindAll("tbody tr").First(tr => tr.TextContent.Contains("Maple Promo Ltd") && !tr.TextContent.Contains("Store 2")).Click());

        // Each modal row is expected as year, subtotal and total, newest year first, with amounts
        // rounded to whole units by the format 0; for example, subtotals of 100.4 and 50.3 in one
        // year sum to 150.7 and show as 151.
        var yearly = ctx.Server.Get<OrderStore>().Cubes("0000200200").GroupBy(c => c.Year).OrderByDescending(g => g.Key)
            .Select(g => $"{g.Key} {g.Sum(c => c.Subtotal):0} {g.Sum(c => c.Total):0}").ToList();
        cut.Until(() => Assert.Contains("Net Sales (CAD)", cut.Find(".modal").TextContent));
        cut.Until(() => Assert.Equal(yearly, cut.Find(".modal").QuerySelectorAll("tbody tr").Select(tr => string.Join(" ", tr.QuerySelectorAll("td").Select(td => td.TextContent.Trim())))));

        cut.Act(() => cut.FindAll(".modal button").Single(b => b.TextContent == "Export to PDF").Click());
        // The export runs asynchronously, so the test polls until exactly one saveAsFile call has
        // been recorded.
        cut.Until(() => Assert.Single(module.Invocations["saveAsFile"]));
        var save = module.Invocations["saveAsFile"].Single();
        Assert.Equal("Maple Promo Ltd.pdf", save.Arguments[0]);
        // The second argument is the PDF encoded as Base64; the checks wrap text in parentheses
        // because PDF string literals are written that way.
        var pdf = Encoding.ASCII.GetString(Convert.FromBase64String((string)save.Arguments[1]!));
        Assert.StartsWith("%PDF-", pdf);
        Assert.Contains("(Maple Promo Ltd)", pdf);
        // The previous year followed by spaces shows that the yearly table was written into the
        // PDF.
        Assert.Contains($"({DateTime.Today.Year - 1}    ", pdf);
    }
}
