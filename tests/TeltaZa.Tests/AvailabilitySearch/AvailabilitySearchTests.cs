/*
 * Drives the availability search page against the in-process server. A sales rep searches one
 * style, reads its per-colour stock table, then hides a warehouse and searches again. A customer
 * is turned away from the page.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;
using Index = TeltaZa.Client.Pages.AvailabilitySearch.Index;

namespace TeltaZa.Tests.AvailabilitySearch;

public class AvailabilitySearchTests
{
    [Fact]
    public async Task SalesRepSearchesAStyleAndHidesAWarehouse()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.SalesRep);
        var page = ctx.RenderPage<Index>();
        // The three filter dropdowns arrive with the server's answer, so the test waits for them
        // before checking that each one opens on All.
        page.Until(() => Assert.Equal(3, page.FindAll("#Filters select").Count));
        Assert.All(page.FindAll("#Filters select"), s => Assert.Equal("All", s.QuerySelector("option")!.TextContent));

        page.Act(() => page.Find("#material-number-input").Change("MCD10010"));
        page.Act(() => page.Find(".search-btn").Click());
        page.Until(() => Assert.Equal("MCD10010 - Harbor Performance Polo", page.Find(".style-group-header").TextContent));
        // The first header row has one column per colour of the style. Each colour's own table
        // sits under an element whose id is its material number.
        Assert.Equal(new[] { "MCD10010BLK", "MCD10010NVY", "MCD10010RED" }, page.FindAll("table thead tr:first-child th").Select(th => th.TextContent));
        var black = page.Find("[id='MCD10010BLK'] table");
        Assert.Equal(new[] { "Size", "Renton", "Hebron", "Price (USD)" }, black.QuerySelectorAll("thead tr:last-child th").Select(th => th.TextContent));
        Assert.Equal(new[] { "S", "120", "48", "24.00" }, black.QuerySelectorAll("tbody tr:first-child > *").Select(c => c.TextContent));

        // Unchecking Hebron takes effect only on the next search, after which that warehouse's
        // column is gone from the black table.
        page.Act(() => page.Find("#show-hebron-checkbox").Change(false));
        page.Act(() => page.Find(".search-btn").Click());
        page.Until(() => Assert.Equal(new[] { "Size", "Renton", "Price (USD)" },
            page.Find("[id='MCD10010BLK'] thead tr:last-child").Children.Select(th => th.TextContent)));
    }

    [Fact]
    public async Task CustomerIsSentHome()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        // Starting away from the root lets the redirect show up as the URI returning to bunit's
        // base address.
        navigation.NavigateTo("/ao");
        var page = ctx.RenderPage<Index>();
        page.Until(() => Assert.Equal("http://localhost/", navigation.Uri));
    }
}
