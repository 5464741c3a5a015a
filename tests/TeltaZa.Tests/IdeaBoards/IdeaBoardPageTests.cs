using System.Net.Http.Json;
using ApiServer.Store;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using TeltaZa.Client.Pages;
using TeltaZa.Client.Pages.Ideaboards;
using TeltaZa.Shared.Models.IdeaBoard;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.IdeaBoards;

/// <summary>The idea board jobs through the real pages, signed in as the customer (account 1003).</summary>
public class IdeaBoardPageTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private static async Task<int> CreateBoard(ClientHarness ctx, string title)
    {
        var response = await ctx.Services.GetRequiredService<HttpClient>().PostAsJsonAsync("/apis/ideaboard/board", new IdeaBoard { BoardTitle = title });
        return int.Parse(await response.Content.ReadAsStringAsync());
    }

    private static IRenderedComponent<IComponent> RenderBoards(ClientHarness ctx, params string[] waitFor)
    {
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Ideaboards.IdeaBoards>();
        page.WaitForAssertion(() => Assert.Equal(waitFor, Titles(page).Take(waitFor.Length)), Wait);
        return page;
    }

    private static List<string> Titles(IRenderedComponent<IComponent> page) =>
        page.FindAll(".card-header strong").Select(e => e.TextContent).ToList();

    /// <summary>Waits for the element, then finds and uses it on the renderer's thread, so a render
    /// in between can't leave a stale handler.</summary>
    private static void On(IRenderedComponent<IComponent> page, string selector, Action<IElement> act, Func<IElement, bool>? which = null)
    {
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(selector), e => which?.Invoke(e) ?? true), Wait);
        page.InvokeAsync(() => act(page.FindAll(selector).First(e => which?.Invoke(e) ?? true))).GetAwaiter().GetResult();
    }

    private static void CreateFromDialog(IRenderedComponent<IComponent> page, string name, string opener = ".new-card")
    {
        On(page, opener, e => e.Click());
        On(page, "input[placeholder='Name Your New Idea Board']", e => e.Change(name));
        On(page, ".modal-footer .btn-primary", e => e.Click());
    }

    [Fact]
    public async Task CreatedBoardOpensAndAppearsInMyBoards()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        var page = RenderBoards(ctx);

        CreateFromDialog(page, "Team Picks");

        var store = ctx.Server.Get<IdeaBoardStore>();
        page.WaitForAssertion(() => Assert.Single(store.Boards, b => b.CreatedBy == 1003), Wait);
        var id = store.Boards.Single(b => b.CreatedBy == 1003).BoardId;
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        page.WaitForAssertion(() => Assert.EndsWith($"/IdeaBoard/{id}", navigation.Uri), Wait);
        page.WaitForAssertion(() => Assert.Equal(new[] { "Team Picks" }, Titles(page)), Wait);
    }

    [Fact]
    public async Task DuplicateNameWarnsOnceThenCreatesAnyway()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        await CreateBoard(ctx, "Team Picks");
        var page = RenderBoards(ctx, "Team Picks");

        CreateFromDialog(page, "Team Picks");
        page.WaitForAssertion(() => Assert.Contains("already have an Idea Board with this name", page.Find(".modal-body").TextContent), Wait);
        Assert.Single(ctx.Server.Get<IdeaBoardStore>().Boards, b => b.CreatedBy == 1003);

        On(page, ".modal-footer .btn-primary", e => e.Click());
        page.WaitForAssertion(() => Assert.Equal(2, ctx.Server.Get<IdeaBoardStore>().Boards.Count(b => b.BoardTitle == "Team Picks")), Wait);
    }

    [Fact]
    public async Task CopyOfASuggestedBoardKeepsItsItems()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        var page = RenderBoards(ctx);
        On(page, "nav button", e => e.Click(), b => b.TextContent.Contains("Suggested Boards"));
        page.WaitForAssertion(() => Assert.Equal(new[] { "Spring Team Polos" }, Titles(page)), Wait);

        CreateFromDialog(page, "My Spring Polos", ".card button[title='Copy']");

        page.WaitForAssertion(() => Assert.Equal(new[] { "My Spring Polos" }, Titles(page)), Wait);
        var copy = ctx.Server.Get<IdeaBoardStore>().Boards.Single(b => b.CreatedBy == 1003);
        Assert.Equal(new[] { "MCD10010NVY", "LCD10010WHT" }, copy.Items.Select(i => i.Style + i.ColorCode));
        Assert.False(copy.Suggested);
    }

    [Fact]
    public async Task ArchivedBoardMovesToTheArchivedTab()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        await CreateBoard(ctx, "Old Ideas");
        await CreateBoard(ctx, "Current");
        var page = RenderBoards(ctx, "Current", "Old Ideas");

        On(page, ".card", e => e.QuerySelector("button[title='Archive or Delete']")!.Click(), c => c.TextContent.Contains("Old Ideas"));
        On(page, ".delete-box .btn-secondary", e => e.Click());
        page.WaitForAssertion(() => Assert.Equal(new[] { "Current" }, Titles(page)), Wait);

        On(page, "nav button", e => e.Click(), b => b.TextContent.Contains("Archived Boards"));
        page.WaitForAssertion(() => Assert.Equal(new[] { "Old Ideas" }, Titles(page)), Wait);
    }

    [Fact]
    public async Task CustomSortDragAndDropPersists()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        foreach (var title in new[] { "Alpha", "Bravo", "Charlie" })
            await CreateBoard(ctx, title);
        var page = RenderBoards(ctx, "Charlie", "Bravo", "Alpha");
        On(page, "select.form-select", e => e.Input("Custom"));
        On(page, "select.form-select", e => e.Change("Custom"));
        page.WaitForAssertion(() => Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, Titles(page)), Wait);

        On(page, ".card.draggable", e => e.TriggerEvent("ondragstart", new DragEventArgs()), c => c.TextContent.Contains("Charlie"));
        On(page, ".card.draggable", e => e.TriggerEvent("ondrop", new DragEventArgs()), c => c.TextContent.Contains("Alpha"));

        page.WaitForAssertion(() => Assert.Equal(new[] { "Charlie", "Alpha", "Bravo" }, Titles(page)), Wait);
        var saved = await ctx.Services.GetRequiredService<HttpClient>().GetFromJsonAsync<List<IdeaBoard>>("/apis/ideaboard/boards/1003/false?Sort=Custom");
        Assert.Equal(new[] { "Charlie", "Alpha", "Bravo" }, saved!.Select(b => b.BoardTitle));
    }

    [Fact]
    public async Task ProductAddedFromACardIsListedOnTheBoardPage()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        var products = ctx.RenderPage<TeltaZa.Client.Pages.Products>();
        On(products, ".ib-btn", e => e.Click());
        On(products, ".ib-new-name", e => e.Change("From Products"));
        On(products, ".ib-add", e => e.Click());
        products.WaitForElement(".ib-btn-added", Wait);

        var board = ctx.Server.Get<IdeaBoardStore>().Boards.Single(b => b.CreatedBy == 1003);
        var item = Assert.Single(board.Items);
        var page = ctx.RenderPage<IdeaBoardPage>(new Dictionary<string, object?> { ["id"] = board.BoardId });
        page.WaitForAssertion(() => Assert.Contains(item.Style, page.Find(".ib-item").TextContent), Wait);
        Assert.Contains("From Products", page.Find("h1").TextContent);
    }

    [Fact]
    public async Task ShareRecordsTheMailAndASharedCopy()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        var id = await CreateBoard(ctx, "To Share");
        var page = ctx.RenderPage<IdeaBoardPage>(new Dictionary<string, object?> { ["id"] = id });
        On(page, ".ib-share", e => e.Click());
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll(".modal input").Count), Wait);
        page.InvokeAsync(() =>
        {
            page.FindAll(".modal input")[0].Change("Casey");
            page.FindAll(".modal input")[1].Change("casey@northwind.test");
            page.FindAll(".modal input")[2].Change("a@x.test; b@x.test");
            page.Find(".modal textarea").Change("Ideas for spring");
        }).GetAwaiter().GetResult();
        On(page, ".modal button", e => e.Click(), b => b.TextContent == "Send");

        var store = ctx.Server.Get<IdeaBoardStore>();
        page.WaitForAssertion(() => Assert.Single(store.Mails), Wait);
        var mail = store.Mails[0];
        Assert.Equal(new[] { "a@x.test", "b@x.test" }, mail.Recipients);
        Assert.Equal(id, store.Find(mail.SharedBoardId)!.SharedFrom);
        Assert.Equal("Ideas for spring", mail.Message);
    }
}
