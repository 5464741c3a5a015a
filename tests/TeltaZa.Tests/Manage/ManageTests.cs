/*
 * End-to-end tests for the admin management pages. Each test builds a ClientHarness with the
 * ServerFactory.Admin login and renders client pages against it. Each step acts on the page with
 * Act and then waits with Until, because server round trips finish after the event handler
 * returns. Results are checked in the markup and in the server stores reached through
 * ctx.Server.Get. Where a test spans several pages, DisposeComponentsAsync clears the earlier page
 * first, so Find and FindAll match only the page rendered next.
 */
using Bunit;
using TeltaZa.Client.Pages;
using TeltaZa.Client.Pages.Manage;
using TeltaZa.Client.Pages.Manage.Shared.DynamicPage;
using ApiServer.Store;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.Manage;

public class ManageTests
{
    [Fact]
    public async Task AddedPageWithAHeroCarouselShowsOnItsPublicContentPage()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var pages = ctx.RenderPage<PagesManager>();
        // btn-info opens the add-page dialog. The first modal input takes the title and the second
        // takes the path, which the list then shows as Content/summer.
        pages.Act(() => pages.Find("button.btn-info").Click());
        pages.Act(() => ModalInput(pages, 0).Change("Summer"));
        pages.Act(() => ModalInput(pages, 1).Change("summer"));
        pages.Act(() => pages.Find(".modal form").Submit());
        pages.Until(() => Assert.Contains("Content/summer", pages.Markup));
        // The page id is not in the markup, so it is read from FrameStore. The ! relies on the
        // Until above having seen the page listed.
        var page = ctx.Server.Get<FrameStore>().FindPage("summer")!;

        // Without this, the editor's button.btn-info lookup could match buttons left over from the
        // pages manager.
        await ctx.DisposeComponentsAsync();
        var editor = ctx.RenderPage<DynamicPageEditor>(new Dictionary<string, object?> { ["PageId"] = page.PageId });
        editor.Act(() => editor.Find("button.btn-info").Click());
        editor.Act(() => ModalInput(editor, 0).Change("Summer hero"));
        // This second btn-info, inside the modal, adds a carousel item, which brings up the
        // .item-image and .item-headline fields.
        editor.Act(() => editor.Find(".modal button.btn-info").Click());
        editor.Act(() => editor.Find(".modal .item-image").Change("images/hero2.svg"));
        editor.Act(() => editor.Find(".modal .item-headline").Change("Summer is here"));
        editor.Act(() => editor.Find(".modal form").Submit());
        // The new page starts with no containers, so a single drag item means the carousel was
        // saved.
        editor.Until(() => Assert.Single(editor.FindAll(".drag-item")));

        await ctx.DisposeComponentsAsync();
        // Home given PagePath "summer" renders the public content page, and its hero carousel
        // carries the saved headline.
        var content = ctx.RenderPage<Home>(new Dictionary<string, object?> { ["PagePath"] = "summer" });
        content.Until(() => Assert.Contains("Summer is here", content.Find(".heroScroll-element").TextContent));
    }

    [Fact]
    public async Task DroppingOneContainerOnAnotherSwapsTheirOrderAndAnEditCancelledKeepsTheOriginal()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var editor = ctx.RenderPage<DynamicPageEditor>(new Dictionary<string, object?> { ["PageId"] = 1 });
        // Seeded page 1 holds two containers. Waiting for both ensures the edit and drag indexes
        // below point at loaded items.
        editor.Until(() => Assert.Equal(2, editor.FindAll(".drag-item").Count));

        editor.Act(() => editor.FindAll("button.btn-success")[0].Click());
        editor.Act(() => ModalInput(editor, 0).Change("Changed"));
        // btn-outline-secondary cancels the edit dialog, so "Changed" must not reach the tree or
        // the server.
        editor.Act(() => editor.Find(".modal button.btn-outline-secondary").Click());
        editor.Until(() => Assert.DoesNotContain("Changed", editor.Markup));

        editor.Act(() => editor.FindAll(".drag-item")[1].DragStart());
        // A fresh DataTransfer is supplied because a default DragEventArgs leaves it null.
        // Dropping item 1 on item 0 should swap their order.
        editor.Act(() => editor.FindAll(".drag-item")[0].Drop(new Microsoft.AspNetCore.Components.Web.DragEventArgs { DataTransfer = new() }));
        var frame = ctx.Server.Get<FrameStore>();
        // Only ids up to 2 are compared, so containers from other pages in the shared store do not
        // enter the ordering. After the swap, container 2 comes before 1.
        editor.Until(() => Assert.Equal(new[] { 2, 1 }, frame.Containers.Where(c => c.Id <= 2).OrderBy(c => c.DisplayOrder).Select(c => c.Id)));
        // The cancelled rename left the server's name untouched.
        Assert.Equal("Featured", frame.Containers.Single(c => c.Id == 1).Name);
    }

    [Fact]
    public async Task NodeAddedToTheFooterListShowsInTheFooter()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var editor = ctx.RenderPage<NodeListEditComponent>(new Dictionary<string, object?> { ["PageId"] = 100 });
        // Waiting for the seeded footer entry ensures the list is loaded before its add button is
        // used.
        editor.Until(() => Assert.Contains("Become a Reseller", editor.Markup));
        // btn-secondary opens the add-node dialog. Input 0 is the link text and input 1 is its
        // target.
        editor.Act(() => editor.Find("button.btn-secondary").Click());
        editor.Act(() => ModalInput(editor, 0).Change("Careers"));
        editor.Act(() => ModalInput(editor, 1).Change("/Content/careers"));
        editor.Act(() => editor.Find(".modal form").Submit());
        editor.Until(() => Assert.Contains("Careers", editor.Markup));

        await ctx.DisposeComponentsAsync();
        // Home without a PagePath renders the site with its footer, where the new node must
        // appear.
        var home = ctx.RenderPage<Home>();
        home.Until(() => Assert.Contains("Careers", home.Find(".footerlinks").TextContent));
    }

    [Fact]
    public async Task OrderReasonsAreAddedOnlyWhenValidEditedAndDeleted()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var store = ctx.Server.Get<OrderStore>();
        var page = ctx.RenderPage<OrderReasonEditor>();
        // Five order reasons are seeded. The table must show all five before the filter is tried.
        page.Until(() => Assert.Equal(5, page.FindAll("tbody tr").Count));
        // Both input and change events are raised, so the select's filter takes effect whichever
        // event the page binds.
        page.Act(() => page.Find("select").Input("Expired"));
        page.Act(() => page.Find("select").Change("Expired"));
        // Filtered to "Expired", the first row's header cell is H19.
        page.Until(() => Assert.Equal("H19", page.Find("tbody th").TextContent));
        // Returning to All means the new reason becomes the sixth row, which index 5 addresses
        // below.
        page.Act(() => page.Find("select").Input("All"));
        page.Act(() => page.Find("select").Change("All"));

        page.Act(() => page.Find("button.btn-info").Click());
        // Submitting the empty dialog must show the validation message and add nothing.
        page.Act(() => page.Find(".modal form").Submit());
        page.Until(() => Assert.Contains("Please enter an order reason.", page.Find(".modal").TextContent));
        page.Act(() => ModalInput(page, 0).Change("T01"));
        page.Act(() => ModalInput(page, 1).Change("Trade show"));
        page.Act(() => page.Find(".modal form").Submit());
        page.Until(() => Assert.Contains("Trade show", page.Find("tbody").TextContent));
        // The store count confirms the save reached the server and was not only rendered.
        page.Until(() => Assert.Equal(6, store.OrderReasons.Count));

        // The edit is shown before it is saved; its handler ends once the list is loaded again.
        var edit = page.ActAsync(() => page.FindAll("button.btn-success")[5].ClickAsync(new()));
        page.Act(() => ModalInput(page, 1).Change("Trade show booth"));
        page.Act(() => page.Find(".modal form").Submit());
        // Awaiting the click handler makes sure the save and the reload have finished before the
        // store is read.
        await edit;
        page.Until(() => Assert.Contains("Trade show booth", page.Find("tbody").TextContent));
        Assert.Equal("Trade show booth", store.OrderReasons.Single(r => r.OrderReasonNumber == "T01").Description);

        // The sixth delete button removes T01. Both the markup and the store must lose it.
        page.Act(() => page.FindAll("button.btn-danger")[5].Click());
        page.Until(() => Assert.DoesNotContain("Trade show", page.Markup));
        page.Until(() => Assert.DoesNotContain(store.OrderReasons, r => r.OrderReasonNumber == "T01"));
    }

    [Fact]
    public async Task OrderLookupByPoFindsTheOrdersAndShowsOneOrdersDetails()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        // As for every order placed through the cart, the order has no customer complete date.
        ctx.Server.Get<OrderStore>().FindWebOrderByReference("WX1005")!.OrderHeader.CustomerCompleteDate = null;
        var page = ctx.RenderPage<OrderLookup>();
        // The search runs on the originating order number. The lowercase term still finds WX1005,
        // whose PO it names.
        page.Act(() => page.Find("select").Input("OriginatingOrderNo"));
        page.Act(() => page.Find("input").Input("nw-2105"));
        page.Act(() => page.Find("button.btn-primary").Click());
        page.Until(() => Assert.Contains("WX1005", Assert.Single(page.FindAll("tbody tr")).TextContent));

        // Clicking the row opens the details modal. It must show the customer with its number, the
        // ship-to address, the material and the second value.
        page.Act(() => page.Find("tbody tr").Click());
        page.Until(() =>
        {
            var details = page.Find(".modal").TextContent;
            Assert.Contains("Casey Customer (1003)", details);
            Assert.Contains("8 Boathouse Ln", details);
            Assert.Contains("MCD10010BLK", details);
            Assert.Contains("400101", details);
        });
    }

    /// <summary>
    /// Returns the i-th input of the open modal in document order, so callers rely on the dialog's
    /// field order.
    /// </summary>
    private static AngleSharp.Dom.IElement ModalInput<T>(IRenderedComponent<T> cut, int i) where T : Microsoft.AspNetCore.Components.IComponent =>
        cut.FindAll(".modal input")[i];
}
