using Bunit;
using TeltaZa.Client.Pages.Manage;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.MenuEditor;

public class TagEditorTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private static async Task<(ClientHarness, IRenderedComponent<Blazored.Modal.CascadingBlazoredModal>)> SearchAsync(string term)
    {
        var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var page = ctx.RenderPage<TagEditor>();
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("option"), o => o.TextContent == "Feature"), Wait);
        page.Find("input[placeholder='Search...']").Input(term);
        page.FindAll("button").First(b => b.TextContent == "Search").Click();
        return (ctx, page);
    }

    private static List<string> Rows(IRenderedComponent<Blazored.Modal.CascadingBlazoredModal> page) =>
        page.FindAll("tbody tr").Select(r => r.Children[1].TextContent).ToList();

    [Fact]
    public async Task SearchAllPutsTagsFoundByBothSearchesFirstAndFiltersByClass()
    {
        var (ctx, page) = await SearchAsync("fleece");
        await using var _ = ctx;

        // "Hoodies" has the keyword only, "Fleece" both the tag and the keyword.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Fleece", "Hoodies" }, Rows(page)), Wait);
        var classes = () => page.FindAll("select").First(s => s.QuerySelector("option[value='Feature']") is not null);
        classes().Input("Category");
        classes().Change("Category");
        page.WaitForAssertion(() => Assert.Equal(new[] { "Hoodies" }, Rows(page)), Wait);
    }

    [Fact]
    public async Task NewTagIsSavedAndFoundByTheRerunSearch()
    {
        var (ctx, page) = await SearchAsync("polo");
        await using var _ = ctx;
        page.WaitForAssertion(() => Assert.Empty(Rows(page)), Wait);

        page.FindAll("button").First(b => b.TextContent == "Add Tag").Click();
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(".modal option"), o => o.TextContent == "Retail"), Wait);
        page.FindAll(".modal input.form-control")[0].Change("Polo Shirts");
        page.FindAll(".modal input.form-control")[1].Change("polo, golf");
        page.FindAll(".modal button").First(b => b.TextContent == "Save Tag").Click();

        page.WaitForAssertion(() => Assert.Equal(new[] { "Polo Shirts" }, Rows(page)), Wait);
        Assert.Equal("Avery Admin", ctx.Server.Get<ApiServer.Store.TagStore>().Tags.Single(t => t.Tag == "Polo Shirts").LastEditedBy);
    }
}
