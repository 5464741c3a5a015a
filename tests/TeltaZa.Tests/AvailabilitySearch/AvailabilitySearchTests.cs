using System.Net.Http.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TeltaZa.Shared.Models.AvailabilitySearch;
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
        page.Until(() => Assert.Equal(3, page.FindAll("#Filters select").Count));
        Assert.All(page.FindAll("#Filters select"), s => Assert.Equal("All", s.QuerySelector("option")!.TextContent));

        page.Act(() => page.Find("#material-number-input").Change("MCD10010"));
        page.Act(() => page.Find(".search-btn").Click());
        page.Until(() => Assert.Equal("MCD10010 - Harbor Performance Polo", page.Find(".style-group-header").TextContent));
        Assert.Equal(new[] { "MCD10010BLK", "MCD10010NVY", "MCD10010RED" }, page.FindAll("table thead tr:first-child th").Select(th => th.TextContent));
        var black = page.Find("[id='MCD10010BLK'] table");
        Assert.Equal(new[] { "Size", "Renton", "Hebron", "Price (USD)" }, black.QuerySelectorAll("thead tr:last-child th").Select(th => th.TextContent));
        Assert.Equal(new[] { "S", "120", "48", "24.00" }, black.QuerySelectorAll("tbody tr:first-child > *").Select(c => c.TextContent));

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
        navigation.NavigateTo("/ao");
        var page = ctx.RenderPage<Index>();
        page.Until(() => Assert.Equal("http://localhost/", navigation.Uri));
    }

    [Fact]
    public async Task FiltersSelectMaterialsByColourShadeCategoryAndCoreOrFashion()
    {
        await using var server = new ServerFactory();
        var client = await server.SignedInClientAsync(ServerFactory.SalesRep);
        async Task<List<string>> Find(SearchForm form)
        {
            var result = await (await client.PostAsJsonAsync("/api/ao/Availability", form)).Content.ReadFromJsonAsync<AvailabilityResult>();
            return result!.Basics.Concat(result.Classics).Select(m => m.Material.Material).ToList();
        }

        Assert.Equal(new[] { "MQK20020HGY", "UOH40040HGY" }, await Find(new() { Color = new() { Code = "GRY" }, Light = true }));
        Assert.Equal(new[] { "MQK20020NVY" }, await Find(new() { ColorName = "navy", IncludeCore = false }));
        Assert.Equal(new[] { "LCD10010BLK", "MCD10010BLK" }, await Find(new() { SAPCategory = new() { Code = "POLO" }, Dark = true, ColorCode = "BL" }));
        Assert.Equal(new[] { "MRK01001WHT", "MRK01002WHT", "MRK01003WHT" }, await Find(new() { SizeSegment = new() { Code = "EXT" }, Description = "crew", Light = true }));
    }

    [Fact]
    public async Task PricesFollowTheSalesOrgAndPriceChoicesAndFuturesAddIncomingStock()
    {
        await using var server = new ServerFactory();
        var client = await server.SignedInClientAsync(ServerFactory.SalesRep);
        var form = new SearchForm { MaterialNumber = "MQK20020HGY", ShowToronto = true, ShowDiscount = true, ShowNonDiscount = false, ExpandPriceRows = true, ShowFutures = true };
        var result = await (await client.PostAsJsonAsync("/api/ao/Availability", form)).Content.ReadFromJsonAsync<AvailabilityResult>();

        // Toronto shown: CAD (1010) prices; discounted is the sale price where there is one, else list.
        Assert.Equal(new[] { ("S", 46.5m), ("M", 46.5m), ("L", 46.5m), ("XL", 46.5m), ("XXL", 67m) },
            result!.GroupPricing.Select(g => (Assert.Single(g.Sizes), g.Price)));
        Assert.All(result.GroupPricing, g => Assert.True(g.Discounted));
        var incoming = result.Classics.Single().Stock.Where(s => s.AvailableDate > DateTime.Today).ToList();
        Assert.Equal(168, incoming.Sum(s => s.AvailableQty));
        Assert.All(incoming, s => Assert.Equal("0020", s.Plant));

        form = new SearchForm { MaterialNumber = "MQK20020HGY" };
        result = await (await client.PostAsJsonAsync("/api/ao/Availability", form)).Content.ReadFromJsonAsync<AvailabilityResult>();
        Assert.Equal(new[] { 48m, 52m }, result!.GroupPricing.Select(g => g.Price));
        Assert.DoesNotContain(result.Classics.Single().Stock, s => s.AvailableDate > DateTime.Today);
    }
}
