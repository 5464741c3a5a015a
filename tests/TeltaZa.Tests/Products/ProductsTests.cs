/*
 * Tests the product listing, the product page, the image library and the search state kept in the
 * URL, signed in as the customer except for the last test. ProductsAt navigates first so the
 * Products page reads its search from the URL, then waits for cards to render. Styles lists each
 * card's style identifier in display order. Checks read both markup and NavigationManager.Uri,
 * because the listing writes its filters back into the URL. Buttons that open windows are checked
 * through bUnit's recorded JS interop calls.
 */
using System.Net.Http.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using TeltaZa.Client.Code;
using TeltaZa.Client.Pages;
using TeltaZa.Client.Pages.ImageLibrary;
using TeltaZa.Shared.Models;
using TeltaZa.Shared.Models.Products;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.Products;

public class ProductsTests
{
    private static async Task<(ClientHarness ctx, IRenderedComponent<Blazored.Modal.CascadingBlazoredModal> page)> ProductsAt(string url)
    {
        var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        // Navigation comes before rendering so the page starts from the URL's search, such as a
        // keyword.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(url);
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Products>();
        page.Until(() => Assert.NotEmpty(page.FindAll(".product-card")));
        return (ctx, page);
    }

    private static List<string> Styles(IRenderedComponent<Blazored.Modal.CascadingBlazoredModal> page) =>
        page.FindAll(".product-identifier").Select(e => e.TextContent).ToList();

    [Fact]
    public async Task KeywordsAndATagTypedInTheFilterShowOnlyTheMatchingCards()
    {
        var (ctx, page) = await ProductsAt("/products");
        await using var _ = ctx;
        page.Act(() => page.Find("input[placeholder='Search products']").Change("polo"));
        page.Act(() => page.Find("form").Submit());
        // The keyword "polo" matches two styles, men's before women's.
        page.Until(() => Assert.Equal(new[] { "MCD10010", "LCD10010" }, Styles(page)));

        // The tag filters load after the results. Waiting for the Women label ensures the checkbox
        // exists before it is clicked.
        page.Until(() => Assert.Single(page.FindAll("label.filter-label"), l => l.TextContent.Contains("Women")));
        page.Act(() => page.FindAll("label.filter-label").Single(l => l.TextContent.Contains("Women")).QuerySelector("input")!.Click());
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        page.Until(() => Assert.Equal(new[] { "LCD10010" }, Styles(page)));
        // The URL now carries the keyword and the chosen tag's id.
        Assert.EndsWith("/products?Keywords=polo&TagIDs=41", navigation.Uri);
        page.Until(() => Assert.Contains("1 result", page.Find(".result-count").TextContent));

        page.Act(() => page.FindAll("button").Single(b => b.TextContent == "Clear All Filters").Click());
        page.Until(() => Assert.Equal(6, Styles(page).Count));
        Assert.EndsWith("/products", navigation.Uri);
        // Clearing restores all six styles and the bare URL, and leaves no tag checkbox ticked.
        page.Until(() => Assert.Empty(page.FindAll("label.filter-label input[checked]")));
    }

    [Fact]
    public async Task SortByPriceRanksEachFamilyByItsDearestColour()
    {
        var (ctx, page) = await ProductsAt("/products");
        await using var _ = ctx;
        var polo = () => page.FindAll(".product-card").Single(c => c.QuerySelector(".product-identifier")!.TextContent == "MCD10010");
        // Navy is chosen before sorting to show that the card keeps its colour after being
        // reordered.
        page.Act(() => polo().QuerySelectorAll(".color-chip").First(c => c.InnerHtml.Contains("Navy")).Click());
        page.Until(() => Assert.Equal("Navy", polo().QuerySelector(".selected-color")!.TextContent));
        page.Act(() => page.Find(".sort-select").Change(nameof(SortType.PriceAscending)));
        // Sale prices count: the quarter-zip's $36 sale puts it below the $42 hoodie.
        page.Until(() => Assert.Equal(new[] { "MRK01000", "MCD10010", "LCD10010", "MQK20020", "UOH40040", "MAJ30030" }, Styles(page)));
        // Each card keeps its own family's chosen colour and sale.
        Assert.Equal(new[] { "", "Navy", "", "", "", "" }, page.FindAll(".product-card .selected-color").Select(e => e.TextContent));
        // The link and image use the style with the chosen colour's code appended.
        Assert.Equal("/product/MCD10010NVY/", polo().QuerySelector(".product-name a")!.GetAttribute("href"));
        Assert.Contains("MCD10010_NVY", polo().QuerySelector("img.img")!.GetAttribute("src"));
        Assert.Equal(new[] { "", "", "", "$36.00", "", "" }, page.FindAll(".product-card").Select(c => c.QuerySelector(".sale-price")?.TextContent ?? ""));
        page.Act(() => page.Find(".sort-select").Change(nameof(SortType.PriceDescending)));
        // Descending order puts the dearest family, MAJ30030, first.
        page.Until(() => Assert.Equal("MAJ30030", Styles(page)[0]));
    }

    [Fact]
    public async Task AColourChipSwitchesTheCardsColourPriceAndLink()
    {
        // The keyword narrows the listing to the one quarter-zip card, so Find returns it.
        var (ctx, page) = await ProductsAt("/products?Keywords=quarter-zip");
        await using var _ = ctx;
        var card = () => page.Find(".product-card");
        // Before a colour is chosen, the link names the style alone.
        Assert.Equal("/product/MQK20020/", card().QuerySelector(".product-name a")!.GetAttribute("href"));
        Assert.Equal("$36.00", card().QuerySelector(".sale-price")!.TextContent);

        page.Act(() => card().QuerySelectorAll(".color-chip").First(c => c.InnerHtml.Contains("Navy")).Click());
        page.Until(() => Assert.Equal("Navy", card().QuerySelector(".selected-color")!.TextContent));
        Assert.Equal("/product/MQK20020NVY/", card().QuerySelector(".product-name a")!.GetAttribute("href"));
        Assert.Contains("MQK20020_NVY", card().QuerySelector("img.img")!.GetAttribute("src"));

        // The browser can't hand window.open's result back; only a void call opens the tab.
        ctx.JSInterop.Setup<object>("open", _ => true).SetException(new JSException("Converting circular structure to JSON"));
        await page.ActAsync(() => card().QuerySelector(".logo-btn")!.ClickAsync(new()));
        // The tab opens the style-and-colour logo page in a new window.
        Assert.Equal(new object[] { "LogoDrop/MQK20020NVY", "_blank" }, ctx.JSInterop.VerifyInvoke("open").Arguments);
    }

    [Fact]
    public async Task ProductPageShowsTheStyleWithTheLinkedColourAndItsPrice()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        // The product code includes a colour, so the page opens on that colour.
        var page = ctx.RenderPage<ProductPage>(new Dictionary<string, object?> { ["Product"] = "MQK20020NVY" });
        page.Until(() => Assert.Equal("Brightway Trail Quarter-Zip", page.Find(".product-name").TextContent));
        Assert.Contains("Navy (NVY)", page.Find(".selected-color").TextContent);
        Assert.Equal("$36.00", page.Find(".sale-price").TextContent);
        Assert.Equal("$48.00", page.Find(".original-price").TextContent);
        // The style offers two colours, in the order the buttons show.
        Assert.Equal(new[] { "Heather Grey", "Navy" }, page.FindAll(".product-colors button").Select(b => b.TextContent));
        page.Until(() => Assert.Contains("Add To Cart", page.Find(".cart-btn").TextContent));
    }

    [Fact]
    public async Task ImageLibrarySearchAfterThePolicyFindsTheStylesAssets()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        var page = ctx.RenderPage<ImageLibrarySearch>();
        // The usage policy must be accepted before the search form can be used.
        page.Act(() => page.Find("#acceptButton").Click());
        page.Act(() => page.Find("input[type=text]").Change("polo"));
        page.Act(() => page.Find("input[type=checkbox]").Change(true));
        page.Act(() => page.Find("form").Submit());
        page.Until(() => Assert.Equal(new[] { "MCD10010_LFS_01", "LCD10010_LFS_01" },
            page.FindAll(".image-library-asset img").Select(i => i.GetAttribute("alt"))));
        ctx.JSInterop.Setup<object>("open", _ => true).SetException(new JSException("Converting circular structure to JSON"));
        await page.ActAsync(() => page.FindAll(".image-library-asset button").First(b => b.TextContent == "View").ClickAsync(new()));
        // View opens the first asset's image source itself.
        Assert.Equal(page.Find(".image-library-asset img").GetAttribute("src"), ctx.JSInterop.VerifyInvoke("open").Arguments[0]);

        var style = ctx.RenderPage<ImageLibrary>(new Dictionary<string, object?> { ["Style"] = "MAJ30030" });
        style.Until(() => Assert.Equal(3, style.FindAll(".image-library-asset").Count));
        // A style's library lists its three assets, and no download-selected control appears.
        Assert.Empty(style.FindAll(".download-selected"));
    }

    [Fact]
    public async Task SearchStateRoundTripsTheSearchThroughTheUrl()
    {
        // No login is passed, because only the client's search state is exercised.
        await using var ctx = await ClientHarness.CreateAsync();
        var state = ctx.Services.GetRequiredService<AppState>().SearchState!;
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        var p = state.GetSearchParameters();
        // The & in the keywords checks that values are escaped in the query string.
        p.Keywords = "harbor polo&more";
        p.TagIDs = new() { 1, 40 };
        p.MinPrice = 10.5m;
        p.MaxPrice = 50m;
        p.Warehouse = new() { "0010", "0040" };
        p.SalesPrice = false;
        p.SizeRun = 12;
        p.PartnerStylesOnly = true;
        p.PriceType = "MSRP";
        // Every field gets a non-default value, so a field the URL drops would show up in the
        // comparison.
        p.AvailableBy = new DateTime(2030, 5, 1);

        navigation.NavigateTo("/products" + state.GetQueryParametersAsUri());
        state.SetParametersFromUrl(navigation);
        var back = state.GetSearchParameters();

        // Reading the URL builds new parameters rather than returning the object that was set.
        Assert.NotSame(p, back);
        // Comparing the JSON forms checks all fields by value at once.
        Assert.Equal(System.Text.Json.JsonSerializer.Serialize(p), System.Text.Json.JsonSerializer.Serialize(back));
        navigation.NavigateTo("/products");
        state.SetParametersFromUrl(navigation);
        // A bare /products URL resets the search to a new ProductSearchParameters.
        Assert.Equal(System.Text.Json.JsonSerializer.Serialize(new ProductSearchParameters()), System.Text.Json.JsonSerializer.Serialize(state.GetSearchParameters()));
    }
}
