/*
 * Runs the idea board features through the real pages as the signed-in customer. Boards are seeded
 * through the same HttpClient the pages use, the boards list is rendered and waited on, and each
 * action goes through dialogs, tabs, buttons or drag events. Where it matters, results are checked
 * twice: once on the page and once in the server's IdeaBoardStore, which shows what was saved and
 * for which account.
 */
using System.Net.Http.Json;
using ApiServer.Store;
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
    /// <summary>
    /// Creates a board through the API as the signed-in account and returns the id, which the
    /// server answers with as plain text.
    /// </summary>
    private static async Task<int> CreateBoard(ClientHarness ctx, string title)
    {
        var response = await ctx.Services.GetRequiredService<HttpClient>().PostAsJsonAsync("/apis/ideaboard/board", new IdeaBoard { BoardTitle = title });
        return int.Parse(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Renders the boards list and waits until its first titles equal the given ones, in order.
    /// Tests use this to know the first load has landed before they act.
    /// </summary>
    private static IRenderedComponent<IComponent> RenderBoards(ClientHarness ctx, params string[] waitFor)
    {
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Ideaboards.IdeaBoards>();
        page.Until(() => Assert.Equal(waitFor, Titles(page).Take(waitFor.Length)));
        return page;
    }

    private static List<string> Titles(IRenderedComponent<IComponent> page) =>
        page.FindAll(".card-header strong").Select(e => e.TextContent).ToList();

    /// <summary>
    /// Opens the name dialog with the given opener (by default the new-board card), types the name
    /// and confirms.
    /// </summary>
    private static void CreateFromDialog(IRenderedComponent<IComponent> page, string name, string opener = ".new-card")
    {
        page.Act(() => page.Find(opener).Click());
        page.Act(() => page.Find("input[placeholder='Name Your New Idea Board']").Change(name));
        page.Act(() => page.Find(".modal-footer .btn-primary").Click());
    }

    [Fact]
    public async Task CreatedBoardOpensAndAppearsInMyBoards()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        // The page's first load is waited for: answered late, it would replace the list shown
        // after the create.
        await CreateBoard(ctx, "Old Picks");
        var page = RenderBoards(ctx, "Old Picks");

        CreateFromDialog(page, "Team Picks");

        var store = ctx.Server.Get<IdeaBoardStore>();
        page.Until(() => Assert.Single(store.Boards, b => b.BoardTitle == "Team Picks"));
        var created = store.Boards.Single(b => b.BoardTitle == "Team Picks");
        // CreatedBy is the signed-in customer's account number.
        Assert.Equal(1003, created.CreatedBy);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        // A new board is opened at once: the URI ends in its id.
        page.Until(() => Assert.EndsWith($"/IdeaBoard/{created.BoardId}", navigation.Uri));
        page.Until(() => Assert.Contains("Team Picks", Titles(page)));
    }

    [Fact]
    public async Task DuplicateNameWarnsOnceThenCreatesAnyway()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        await CreateBoard(ctx, "Team Picks");
        var page = RenderBoards(ctx, "Team Picks");

        CreateFromDialog(page, "Team Picks");
        // Confirming a name that is already in use only shows a warning; the store still holds
        // just the one seeded board for the account.
        page.Until(() => Assert.Contains("already have an Idea Board with this name", page.Find(".modal-body").TextContent));
        Assert.Single(ctx.Server.Get<IdeaBoardStore>().Boards, b => b.CreatedBy == 1003);

        // Confirming a second time in the same dialog creates the duplicate.
        page.Act(() => page.Find(".modal-footer .btn-primary").Click());
        page.Until(() => Assert.Equal(2, ctx.Server.Get<IdeaBoardStore>().Boards.Count(b => b.BoardTitle == "Team Picks")));
    }

    [Fact]
    public async Task CopyOfASuggestedBoardKeepsItsItems()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        // The page's first load fills the list with My Boards whichever tab is open by then, so
        // the tab is changed only once that load shows.
        await CreateBoard(ctx, "Team Picks");
        var page = RenderBoards(ctx, "Team Picks");
        page.Act(() => page.FindAll("nav button").First(b => b.TextContent.Contains("Suggested Boards")).Click());
        // The Suggested tab shows only the seeded suggested board.
        page.Until(() => Assert.Equal(new[] { "Spring Team Polos" }, Titles(page)));

        CreateFromDialog(page, "My Spring Polos", ".card button[title='Copy']");

        page.Until(() => Assert.Contains("My Spring Polos", Titles(page)));
        var copy = ctx.Server.Get<IdeaBoardStore>().Boards.Single(b => b.BoardTitle == "My Spring Polos");
        Assert.Equal(1003, copy.CreatedBy);
        // The copy gets the same items in the same order, read as style plus colour code. It
        // belongs to the customer and is no longer marked as suggested.
        Assert.Equal(new[] { "MCD10010NVY", "LCD10010WHT" }, copy.Items.Select(i => i.Style + i.ColorCode));
        Assert.False(copy.Suggested);
    }

    [Fact]
    public async Task ArchivedBoardMovesToTheArchivedTab()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        await CreateBoard(ctx, "Old Ideas");
        await CreateBoard(ctx, "Current");
        // The default order is newest first, so the board created later leads.
        var page = RenderBoards(ctx, "Current", "Old Ideas");

        page.Act(() => page.FindAll(".card").First(c => c.TextContent.Contains("Old Ideas")).QuerySelector("button[title='Archive or Delete']")!.Click());
        // The secondary button in the delete box archives the board rather than deleting it: the
        // board shows up under the Archived tab.
        page.Act(() => page.Find(".delete-box .btn-secondary").Click());
        page.Until(() => Assert.Equal(new[] { "Current" }, Titles(page)));

        page.Act(() => page.FindAll("nav button").First(b => b.TextContent.Contains("Archived Boards")).Click());
        page.Until(() => Assert.Equal(new[] { "Old Ideas" }, Titles(page)));
    }

    [Fact]
    public async Task CustomSortDragAndDropPersists()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        foreach (var title in new[] { "Alpha", "Bravo", "Charlie" })
            await CreateBoard(ctx, title);
        var page = RenderBoards(ctx, "Charlie", "Bravo", "Alpha");
        // Both the input and the change events are raised on the sort select. Custom then shows
        // the boards in creation order, with Alpha first.
        page.Act(() => page.Find("select.form-select").Input("Custom"));
        page.Act(() => page.Find("select.form-select").Change("Custom"));
        page.Until(() => Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, Titles(page)));

        // Dragging Charlie and dropping it on Alpha moves Charlie in front of Alpha and pushes the
        // others down one place.
        page.Act(() => page.FindAll(".card.draggable").First(c => c.TextContent.Contains("Charlie")).TriggerEvent("ondragstart", new DragEventArgs()));
        page.Act(() => page.FindAll(".card.draggable").First(c => c.TextContent.Contains("Alpha")).TriggerEvent("ondrop", new DragEventArgs()));

        page.Until(() => Assert.Equal(new[] { "Charlie", "Alpha", "Bravo" }, Titles(page)));
        // Reading the custom order back from the server shows that the new order was saved, not
        // just displayed.
        var saved = await ctx.Services.GetRequiredService<HttpClient>().GetFromJsonAsync<List<IdeaBoard>>("/apis/ideaboard/boards/1003/false?Sort=Custom");
        Assert.Equal(new[] { "Charlie", "Alpha", "Bravo" }, saved!.Select(b => b.BoardTitle));
    }

    [Fact]
    public async Task ProductAddedFromACardIsListedOnTheBoardPage()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        var products = ctx.RenderPage<TeltaZa.Client.Pages.Products>();
        // On the products page, the first card's idea board button opens a form that creates a new
        // named board holding that product. The added marker shows once the board is saved.
        products.Act(() => products.Find(".ib-btn").Click());
        products.Act(() => products.Find(".ib-new-name").Change("From Products"));
        products.Act(() => products.Find(".ib-add").Click());
        products.WaitForElement(".ib-btn-added", PageSteps.Wait);

        var board = ctx.Server.Get<IdeaBoardStore>().Boards.Single(b => b.CreatedBy == 1003);
        // The new board holds exactly one item, which the board page then lists by style under the
        // board's name.
        var item = Assert.Single(board.Items);
        var page = ctx.RenderPage<IdeaBoardPage>(new Dictionary<string, object?> { ["id"] = board.BoardId });
        page.Until(() => Assert.Contains(item.Style, page.Find(".ib-item").TextContent));
        Assert.Contains("From Products", page.Find("h1").TextContent);
    }

    [Fact]
    public async Task ShareRecordsTheMailAndASharedCopy()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        var id = await CreateBoard(ctx, "To Share");
        var page = ctx.RenderPage<IdeaBoardPage>(new Dictionary<string, object?> { ["id"] = id });
        page.Act(() => page.Find(".ib-share").Click());
        page.Until(() => Assert.Equal(3, page.FindAll(".modal input").Count));
        // The share dialog's four fields are filled in one gesture. The third holds only a
        // separator, so it names no recipient.
        page.Act(() =>
        {
            page.FindAll(".modal input")[0].Change("Casey");
            page.FindAll(".modal input")[1].Change("casey@northwind.test");
            page.FindAll(".modal input")[2].Change(";");
            page.Find(".modal textarea").Change("Ideas for spring");
        });
        // A recipient field with no address is refused by the server: the dialog stays open with an error.
        await page.ActAsync(() => page.FindAll(".modal button").First(b => b.TextContent == "Send").ClickAsync(new()));
        page.Until(() => Assert.Contains("The board could not be shared.", page.Markup));
        var store = ctx.Server.Get<IdeaBoardStore>();
        Assert.Empty(store.Mails);
        Assert.DoesNotContain("Idea board sent to", page.Markup);

        // Two addresses separated by a semicolon become two recipients, in order.
        page.Act(() => page.FindAll(".modal input")[2].Change("a@x.test; b@x.test"));
        page.Act(() => page.FindAll(".modal button").First(b => b.TextContent == "Send").Click());
        page.Until(() => Assert.Single(store.Mails));
        var mail = store.Mails[0];
        Assert.Equal(new[] { "a@x.test", "b@x.test" }, mail.Recipients);
        // The mail points at a new shared copy whose SharedFrom is the board that was shared.
        Assert.Equal(id, store.Find(mail.SharedBoardId)!.SharedFrom);
        Assert.Equal("Ideas for spring", mail.Message);
    }
}
