/*
 * Tests the tag editor's search and add-tag flows as the admin. SearchAsync creates the harness
 * and renders the page. It waits for the tag class option "Feature" so the page is loaded, types a
 * term and clicks Search. The harness is handed back for the caller to dispose with await using.
 * Rows reads each result row's second cell.
 */
using Bunit;
using TeltaZa.Client.Pages.Manage;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.MenuEditor;

public class TagEditorTests
{
    private static async Task<(ClientHarness, IRenderedComponent<Blazored.Modal.CascadingBlazoredModal>)> SearchAsync(string term)
    {
        var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var page = ctx.RenderPage<TagEditor>();
        page.Until(() => Assert.Contains(page.FindAll("option"), o => o.TextContent == "Feature"));
        page.Act(() => page.Find("input[placeholder='Search...']").Input(term));
        page.Act(() => page.FindAll("button").First(b => b.TextContent == "Search").Click());
        return (ctx, page);
    }

    private static List<string> Rows(IRenderedComponent<Blazored.Modal.CascadingBlazoredModal> page) =>
        page.FindAll("tbody tr").Select(r => r.Children[1].TextContent).ToList();

    [Fact]
    public async Task SearchAllPutsTagsFoundByBothSearchesFirstAndFiltersByClass()
    {
        var (ctx, page) = await SearchAsync("fleece");
        // SearchAsync leaves disposal to the caller, so the harness is disposed here when the test
        // ends.
        await using var _ = ctx;

        // "Hoodies" has the keyword only, "Fleece" both the tag and the keyword.
        page.Until(() => Assert.Equal(new[] { "Fleece", "Hoodies" }, Rows(page)));
        // The class filter is found as the select offering a Feature option. It is looked up again
        // on each call because renders replace the element.
        var classes = () => page.FindAll("select").First(s => s.QuerySelector("option[value='Feature']") is not null);
        page.Act(() => classes().Input("Category"));
        page.Act(() => classes().Change("Category"));
        // With class Category chosen, only Hoodies remains.
        page.Until(() => Assert.Equal(new[] { "Hoodies" }, Rows(page)));
    }

    [Fact]
    public async Task NewTagIsSavedAndFoundByTheRerunSearch()
    {
        var (ctx, page) = await SearchAsync("polo");
        await using var _ = ctx;
        // The polo search starts with no results, so the one row expected later can only be the
        // new tag.
        page.Until(() => Assert.Empty(Rows(page)));

        page.Act(() => page.FindAll("button").First(b => b.TextContent == "Add Tag").Click());
        // The modal's options load asynchronously; waiting for Retail ensures the dialog is ready
        // before it is filled.
        page.Until(() => Assert.Contains(page.FindAll(".modal option"), o => o.TextContent == "Retail"));
        page.Act(() => page.FindAll(".modal input.form-control")[0].Change("Polo Shirts"));
        // The second field takes the keywords as one comma-separated string.
        page.Act(() => page.FindAll(".modal input.form-control")[1].Change("polo, golf"));
        page.Act(() => page.FindAll(".modal button").First(b => b.TextContent == "Save Tag").Click());

        // The search reruns after the save and now finds the new tag by its keywords.
        page.Until(() => Assert.Equal(new[] { "Polo Shirts" }, Rows(page)));
        // LastEditedBy records the name of the signed-in admin.
        Assert.Equal("Avery Admin", ctx.Server.Get<ApiServer.Store.TagStore>().Tags.Single(t => t.Tag == "Polo Shirts").LastEditedBy);
    }
}
