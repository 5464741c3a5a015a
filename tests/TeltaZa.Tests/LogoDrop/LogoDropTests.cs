/*
 * Drives the logo drop page, which previews a logo on a chosen garment colour. A style is looked
 * up, a colour and an account's logo are picked, and the canvas component's state is read to see
 * what would be drawn. Tests cover a customer with logos on file, a sales rep arriving with a
 * material and switching accounts, the logo number search, an uploaded logo with its size limit,
 * and a signed-out visitor being turned away.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using TeltaZa.Client.Pages.LogoDrop;
using TeltaZa.Client.Pages.LogoDrop.Canvas;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;
using ApiServer.Store;

namespace TeltaZa.Tests.LogoDrop;

public class LogoDropTests
{
    /// <summary>
    /// Renders the page, optionally with a Material parameter, and waits for the style search box.
    /// The caller then owns the context and disposes of it.
    /// </summary>
    private static async Task<(ClientHarness, IRenderedComponent<Blazored.Modal.CascadingBlazoredModal>)> OpenAsync(string login, string? material = null)
    {
        var ctx = await ClientHarness.CreateAsync(login);
        var page = ctx.RenderPage<LogoDropBase>(material is null ? null : new Dictionary<string, object?> { ["Material"] = material });
        page.WaitForElement("#style-search", PageSteps.Wait);
        return (ctx, page);
    }

    /// <summary>Looks a style up and picks a colour, as the user does.</summary>
    private static void ChooseStyle(IRenderedComponent<Blazored.Modal.CascadingBlazoredModal> page, string style, string material)
    {
        page.Act(() => page.Find("#style-search").Change(style));
        page.Act(() => page.Find("#style-search").Closest("form")!.Submit());
        page.Act(() => page.Find("label:contains('Color') ~ select").Change(material));
    }

    /// <summary>
    /// The bold text in the choices column is the number of the logo currently shown.
    /// </summary>
    private static string LogoNumber(IRenderedComponent<Blazored.Modal.CascadingBlazoredModal> page) =>
        page.Find("#material-and-logo-choices .col-lg-6.me-2 b").TextContent;

    [Fact]
    public async Task CustomerPutsALogoOnFileOnAStyleSwapsItsColourUpAndScalesIt()
    {
        var (ctx, page) = await OpenAsync(ServerFactory.Customer);
        await using var _ = ctx;
        Assert.Contains("Please choose a style", page.Markup);
        ChooseStyle(page, "MCD10010", "MCD10010BLK");

        // The two colour-up images show once the style and its logo have loaded, and 400102 is the
        // logo shown first. The first option in the logo list is a placeholder and is skipped.
        page.Until(() => Assert.Equal(2, page.FindAll("#logo-color-ups-body img").Count));
        Assert.Equal("400102", LogoNumber(page));
        Assert.Equal(new[] { "Northwind anchor crest", "Northwind Screen Works wordmark" },
            page.FindAll("label:contains('Logos') ~ select option").Skip(1).Select(o => o.TextContent));
        Assert.Equal(3, page.FindAll("#material-color-list button").Count);
        var canvas = page.FindComponent<CanvasComponent>().Instance;
        // The canvas renders the material chosen in the colour dropdown.
        Assert.Equal("MCD10010BLK", canvas.MaterialColorForRender!.MaterialNumber);

        // The logo on a black garment is drawn in the colour-up meant for black; the other one swaps it.
        var onBlack = canvas.LogoImageBase64;
        page.Act(() => page.FindAll("#logo-color-ups-body button")[1].Click());
        page.Until(() => Assert.NotEqual(onBlack, page.FindComponent<CanvasComponent>().Instance.LogoImageBase64));
        // The preview image next to the choices shows the same data that the canvas draws.
        Assert.Equal(page.FindComponent<CanvasComponent>().Instance.LogoImageBase64, page.Find("#material-and-logo-choices .p-1 img").GetAttribute("src"));

        page.Act(() => page.Find("button:contains('+5%')").Click());
        page.Act(() => page.Find("button:contains('-1%')").Click());
        // From 100, +5% then -1% gives 104, so the buttons add and subtract percentage points
        // rather than multiply.
        Assert.Equal(104m, page.FindComponent<CanvasComponent>().Instance.LogoScalePercentage);
        // Twenty clicks of -5% take 104 down to 4. The twenty-first would go below zero, and the
        // scale stays at 4.
        for (var i = 0; i < 21; i++) page.Act(() => page.Find("button:contains('-5%')").Click());
        Assert.Equal(4m, page.FindComponent<CanvasComponent>().Instance.LogoScalePercentage);
    }

    [Fact]
    public async Task SalesRepArrivesWithAMaterialAndPicksAccountThenLogo()
    {
        var (ctx, page) = await OpenAsync(ServerFactory.SalesRep, "MCD10010NVY");
        await using var _ = ctx;

        // Arriving with a material fills the search box with it and shows logo 400201 before any
        // account is picked by hand.
        page.Until(() => Assert.Equal("400201", LogoNumber(page)));
        Assert.Equal("MCD10010NVY", page.Find("#style-search").GetAttribute("value"));
        Assert.Equal("Riley Rep", page.Find("label:contains('Representative') ~ select option[selected]").TextContent);
        // The account options come in this order after the placeholder, and the representative is
        // preselected.
        Assert.Equal(new[] { "0000200200", "0000100100" },
            page.FindAll("label:contains('SAP Account') ~ select option").Skip(1).Select(o => o.GetAttribute("value")));

        // Switching account shows that account's first logo, 400102. Choosing 400101 from the list
        // then shows its description.
        page.Act(() => page.Find("label:contains('SAP Account') ~ select").Change("0000100100"));
        page.Until(() => Assert.Equal("400102", LogoNumber(page)));
        page.Act(() => page.Find("label:contains('Logos') ~ select").Change("400101"));
        page.Until(() => Assert.Equal("Northwind Screen Works wordmark", page.Find("#material-and-logo-choices .col-lg-6.me-2 small:nth-of-type(2)").TextContent));
    }

    [Fact]
    public async Task SearchNeedsThreeCharactersAndShowsTheFirstLogoFound()
    {
        var (ctx, page) = await OpenAsync(ServerFactory.Customer);
        await using var _ = ctx;
        ChooseStyle(page, "LCD10010", "LCD10010WHT");
        page.Until(() => Assert.Equal("400102", LogoNumber(page)));

        page.Act(() => page.Find("#on-file-search-radio").Input("on"));
        page.WaitForElement("input[placeholder='Logo Number...']", PageSteps.Wait);
        // Two characters are refused with a validation message.
        page.Act(() => page.Find("input[placeholder='Logo Number...']").Change("40"));
        page.Act(() => page.Find("input[placeholder='Logo Number...']").Closest("form")!.Submit());
        page.Until(() => Assert.Contains("Please enter at least 3 characters.", page.Find(".validation-errors").TextContent));

        // The search text need not be a logo number: a word matches too, and the first logo found,
        // 400202, is shown.
        page.Act(() => page.Find("input[placeholder='Logo Number...']").Change("script"));
        page.Act(() => page.Find("input[placeholder='Logo Number...']").Closest("form")!.Submit());
        page.Until(() => Assert.Equal("400202", LogoNumber(page)));
    }

    [Fact]
    public async Task UploadedLogoIsKeptAndShownAndAnOversizedFileIsRefused()
    {
        var (ctx, page) = await OpenAsync(ServerFactory.Customer);
        await using var _ = ctx;
        ChooseStyle(page, "MCD10010", "MCD10010RED");
        // The style's first logo is drawn before the upload: its picture, answered later, would
        // take the upload's place.
        page.Until(() => page.Find("#material-and-logo-choices .p-1 img"));
        page.Act(() => page.Find("#upload-radio").Input("on"));
        page.WaitForElement("#logo-upload-file", PageSteps.Wait);

        // A 30 by 20 solid-colour PNG, well under the upload limit.
        var png = PlaceholderPng.Solid("#FF8800", 30, 20);
        page.Act(() => page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(png, "ours.png", contentType: "image/png")));
        page.Act(() => page.Find("#logo-upload-knockout").Change(true));
        page.Act(() => page.Find("#logo-upload-button").Click());

        page.Until(() => Assert.Contains("Logo uploaded.", page.Markup));
        // An uploaded logo is shown under the number 000000 along with its file name.
        page.Until(() => Assert.Equal("000000", LogoNumber(page)));
        Assert.Contains("ours.png", page.Find("#material-and-logo-choices .col-lg-6.me-2").TextContent);
        // The store keeps the exact bytes sent, and the canvas draws them as a PNG data URL whose
        // prefix has a space after the comma.
        Assert.Equal(png, ctx.Server.Get<LogoStore>().CustomLogos.Values.Single());
        Assert.Equal("data:image/png;base64, " + Convert.ToBase64String(png), page.FindComponent<CanvasComponent>().Instance.LogoImageBase64);

        // 1024001 bytes is one byte over the 1024000 limit. The upload is refused with both sizes
        // in the message, and the store still holds only the first logo.
        page.Act(() => page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[1024001], "big.png", contentType: "image/png")));
        page.Act(() => page.Find("#logo-upload-button").Click());
        page.Until(() => Assert.Contains("Maximum file size is 1024000 bytes. Your file was 1024001 bytes.", page.Find(".text-danger").TextContent));
        Assert.Single(ctx.Server.Get<LogoStore>().CustomLogos);
    }

    [Fact]
    public async Task SignedOutVisitorIsSentHome()
    {
        await using var ctx = await ClientHarness.CreateAsync();
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        // Starting at /logodrop lets the redirect to the root show up as a change of URI.
        navigation.NavigateTo("/logodrop");
        var page = ctx.RenderPage<LogoDropBase>();
        page.Until(() => Assert.Equal("http://localhost/", navigation.Uri));
    }
}
