using System.Net;
using System.Net.Http.Json;
using Bunit;
using TeltaZa.Client.Pages;
using TeltaZa.Client.Pages.Manage;
using TeltaZa.Client.Pages.Manage.Shared.DynamicPage;
using TeltaZa.Shared.Models.DynamicPage;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Orders;
using ApiServer.Store;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.Manage;

public class ManageTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task AddedPageWithAHeroCarouselShowsOnItsPublicContentPage()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var pages = ctx.RenderPage<PagesManager>();
        pages.WaitForElement("button.btn-info", Wait).Click();
        ModalInput(pages, 0).Change("Summer");
        ModalInput(pages, 1).Change("summer");
        pages.Find(".modal form").Submit();
        pages.WaitForAssertion(() => Assert.Contains("Content/summer", pages.Markup), Wait);
        var page = ctx.Server.Get<FrameStore>().FindPage("summer")!;

        await ctx.DisposeComponentsAsync();
        var editor = ctx.RenderPage<DynamicPageEditor>(new Dictionary<string, object?> { ["PageId"] = page.PageId });
        editor.WaitForElement("button.btn-info", Wait).Click();
        ModalInput(editor, 0).Change("Summer hero");
        editor.Find(".modal button.btn-info").Click();
        editor.Find(".modal .item-image").Change("images/hero2.svg");
        editor.Find(".modal .item-headline").Change("Summer is here");
        editor.Find(".modal form").Submit();
        editor.WaitForAssertion(() => Assert.Single(editor.FindAll(".drag-item")), Wait);

        await ctx.DisposeComponentsAsync();
        var content = ctx.RenderPage<Home>(new Dictionary<string, object?> { ["PagePath"] = "summer" });
        content.WaitForAssertion(() => Assert.Contains("Summer is here", content.Find(".heroScroll-element").TextContent), Wait);
    }

    [Fact]
    public async Task DroppingOneContainerOnAnotherSwapsTheirOrderAndAnEditCancelledKeepsTheOriginal()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var editor = ctx.RenderPage<DynamicPageEditor>(new Dictionary<string, object?> { ["PageId"] = 1 });
        editor.WaitForAssertion(() => Assert.Equal(2, editor.FindAll(".drag-item").Count), Wait);

        editor.FindAll("button.btn-success")[0].Click();
        ModalInput(editor, 0).Change("Changed");
        editor.Find(".modal button.btn-outline-secondary").Click();
        Assert.DoesNotContain("Changed", editor.Markup);

        editor.FindAll(".drag-item")[1].DragStart();
        editor.FindAll(".drag-item")[0].Drop(new Microsoft.AspNetCore.Components.Web.DragEventArgs { DataTransfer = new() });
        var frame = ctx.Server.Get<FrameStore>();
        editor.WaitForAssertion(() => Assert.Equal(new[] { 2, 1 }, frame.Containers.Where(c => c.Id <= 2).OrderBy(c => c.DisplayOrder).Select(c => c.Id)), Wait);
        Assert.Equal("Featured", frame.Containers.Single(c => c.Id == 1).Name);
    }

    [Fact]
    public async Task NodeAddedToTheFooterListShowsInTheFooter()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var editor = ctx.RenderPage<NodeListEditComponent>(new Dictionary<string, object?> { ["PageId"] = 100 });
        editor.WaitForAssertion(() => Assert.Contains("Become a Reseller", editor.Markup), Wait);
        editor.Find("button.btn-secondary").Click();
        ModalInput(editor, 0).Change("Careers");
        ModalInput(editor, 1).Change("/Content/careers");
        editor.Find(".modal form").Submit();
        editor.WaitForAssertion(() => Assert.Contains("Careers", editor.Markup), Wait);

        await ctx.DisposeComponentsAsync();
        var home = ctx.RenderPage<Home>();
        home.WaitForAssertion(() => Assert.Contains("Careers", home.Find(".footerlinks").TextContent), Wait);
    }

    [Fact]
    public async Task OrderReasonsAreAddedOnlyWhenValidEditedAndDeleted()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var store = ctx.Server.Get<OrderStore>();
        var page = ctx.RenderPage<OrderReasonEditor>();
        page.WaitForAssertion(() => Assert.Equal(5, page.FindAll("tbody tr").Count), Wait);
        page.Find("select").Input("Expired");
        page.Find("select").Change("Expired");
        Assert.Equal("H19", page.Find("tbody th").TextContent);
        page.Find("select").Input("All");
        page.Find("select").Change("All");

        page.Find("button.btn-info").Click();
        page.WaitForElement(".modal form", Wait).Submit();
        Assert.Contains("Please enter an order reason.", page.Find(".modal").TextContent);
        ModalInput(page, 0).Change("T01");
        ModalInput(page, 1).Change("Trade show");
        page.Find(".modal form").Submit();
        page.WaitForAssertion(() => Assert.Contains("Trade show", page.Markup), Wait);
        Assert.Equal(6, store.OrderReasons.Count);

        page.FindAll("button.btn-success")[5].Click();
        ModalInput(page, 1).Change("Trade show booth");
        page.Find(".modal form").Submit();
        page.WaitForAssertion(() => Assert.Contains("Trade show booth", page.Find("tbody").TextContent), Wait);
        Assert.Equal("Trade show booth", store.OrderReasons.Single(r => r.OrderReasonNumber == "T01").Description);

        await page.InvokeAsync(() => page.FindAll("button.btn-danger")[5].Click());
        page.WaitForAssertion(() => Assert.DoesNotContain("Trade show", page.Markup), Wait);
        Assert.DoesNotContain(store.OrderReasons, r => r.OrderReasonNumber == "T01");
    }

    [Fact]
    public async Task OrderLookupByPoFindsTheOrdersAndShowsOneOrdersDetails()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var page = ctx.RenderPage<OrderLookup>();
        page.WaitForElement("select", Wait).Input("OriginatingOrderNo");
        page.Find("input").Input("nw-2105");
        page.Find("button.btn-primary").Click();
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tbody tr")), Wait);
        Assert.Contains("WX1005", page.Find("tbody tr").TextContent);

        page.Find("tbody tr").Click();
        page.WaitForAssertion(() => Assert.Contains("Casey Customer (1003)", page.Find(".modal").TextContent), Wait);
        var details = page.Find(".modal").TextContent;
        Assert.Contains("8 Boathouse Ln", details);
        Assert.Contains("MCD10010BLK", details);
        Assert.Contains("400101", details);
    }

    [Theory]
    [InlineData(OrderSearchTypeName.None, "5001", 1)]
    [InlineData(OrderSearchTypeName.SoldTo, "200200", 1)]
    [InlineData(OrderSearchTypeName.ExtranetOrderReferenceNo, "WX1002", 1)]
    [InlineData(OrderSearchTypeName.AccountID, "1003", 3)]
    public async Task OrderSearchMatchesTheChosenField(string by, string term, int count)
    {
        await using var server = new ServerFactory();
        var client = await server.SignedInClientAsync(ServerFactory.Admin);
        var found = await client.GetFromJsonAsync<ApiResponseResult<List<ExtranetOrderHeader>>>($"/api/Orders/OrdersSearch?SearchTerm={term}&SearchBy={by}");
        Assert.Equal(count, found!.Result!.Count);
    }

    [Fact]
    public async Task NodesInsertUnderTheirParentAndTheCustomerIsRefused()
    {
        await using var server = new ServerFactory();
        var admin = await server.SignedInClientAsync(ServerFactory.Admin);
        await admin.PutAsJsonAsync("/api/pages/nodes", new NodeList { ParentNodeID = 105, NodeTitle = "Press", DisplayOrder = 3 });
        var company = await admin.GetFromJsonAsync<ApiResponseResult<NodeList>>("/api/pages/node/105");
        Assert.Equal(new[] { "About Us", "Become a Reseller", "Press" }, company!.Result!.ChildNodes.OrderBy(n => n.DisplayOrder).Select(n => n.NodeTitle));

        var customer = await server.SignedInClientAsync(ServerFactory.Customer);
        Assert.Equal(HttpStatusCode.Forbidden, (await customer.DeleteAsync("/api/pages/nodes/105")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await customer.GetAsync("/api/Orders/OrdersSearch?SearchTerm=1")).StatusCode);
    }

    /// <summary>The i-th input of the open modal, once the modal has rendered.</summary>
    private static AngleSharp.Dom.IElement ModalInput<T>(IRenderedComponent<T> cut, int i) where T : Microsoft.AspNetCore.Components.IComponent
    {
        cut.WaitForAssertion(() => Assert.True(cut.FindAll(".modal input").Count > i), Wait);
        return cut.FindAll(".modal input")[i];
    }

    private static class OrderSearchTypeName
    {
        public const string None = nameof(TeltaZa.Shared.Enums.Orders.OrderSearchType.None);
        public const string SoldTo = nameof(TeltaZa.Shared.Enums.Orders.OrderSearchType.SoldTo);
        public const string ExtranetOrderReferenceNo = nameof(TeltaZa.Shared.Enums.Orders.OrderSearchType.ExtranetOrderReferenceNo);
        public const string AccountID = nameof(TeltaZa.Shared.Enums.Orders.OrderSearchType.AccountID);
    }
}
