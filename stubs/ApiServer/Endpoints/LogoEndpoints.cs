// Stand-in backend, logos on file (the logo drop): the logos of a login's or an SAP account's
// accounts, the logo search, a logo's colour-ups, the logo images (generated placeholder PNGs in the
// colour of the colour-up meant for the garment colour, or of the chosen colour-up, since the logo
// art is not available here), uploaded logos (kept as sent; the knock-out flag is accepted, the
// image is not altered) and the garment colours of a style the logo drop puts a logo on.
using System.Globalization;
using ApiServer.Store;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Logos;
using TeltaZa.Shared.Models.Products;

namespace ApiServer.Endpoints;

public static class LogoEndpoints
{
    /// <summary>Placeholder image pixels per inch of logo (thumbnails are a third of it).</summary>
    private const int PixelsPerInch = 100;

    public static void Map(WebApplication app)
    {
        var api = app.MapGroup(string.Empty).RequireAuthorization();

        // The logos on file of a login (its extranet account id): those of every SAP account it orders for.
        api.MapGet("/apis/logo/LogosOnFile", (int? accountId, CoreStore core, LogoStore logos) =>
            Results.Ok((core.FindAccount(accountId ?? 0)?.CustomerAccounts ?? new())
                .SelectMany(a => LogosOf(core, logos, a.SAPCustomerNumber)).DistinctBy(l => l.Number).Select(LogoStore.ToStored).ToList()));
        api.MapGet("/apis/logo/LogosOnFile_SAP", (string? accountId, CoreStore core, LogoStore logos) =>
            Results.Ok(LogosOf(core, logos, accountId).Select(LogoStore.ToStored).ToList()));
        api.MapGet("/api/SAPAccount/{sapNumber}/Logos", (string sapNumber, CoreStore core, LogoStore logos) =>
            Results.Ok(new ApiResponseResult<List<StoredLogo>> { Success = true, Result = LogosOf(core, logos, sapNumber).Select(LogoStore.ToStored).ToList() }));
        api.MapGet("/apis/logo/LogosOnFileSearch", (string? searchText, LogoStore logos) =>
            Results.Ok(string.IsNullOrWhiteSpace(searchText) ? new List<StoredLogo>() : logos.Search(searchText.Trim()).Select(LogoStore.ToStored).ToList()));
        api.MapGet("/apis/logo/LogoDescriptionByNumber", (string? logoNumber, LogoStore logos) =>
            logos.Find(logoNumber) is { } l ? Results.Ok(LogoStore.ToStored(l)) : Results.NotFound());

        api.MapGet("/apis/logo/GetColorUps", (string? logoNumber, string? materialColor, LogoStore logos) =>
            logos.Find(logoNumber) is { } l ? Results.Ok(LogoStore.ToColorUps(l, materialColor)) : Results.NotFound());
        // The logo as it is stitched on a garment colour: the colour-up meant for that colour, else its own colours.
        api.MapGet("/apis/logo/LogoImage", (string? logoNumber, string? colorCode, LogoStore logos) =>
            logos.Find(logoNumber) is { } l ? Png(l, l.ColorUps.FirstOrDefault(c => c.Color == colorCode)?.Id, PixelsPerInch) : Results.NotFound());
        api.MapGet("/apis/logo/GetColoredLogo", (string? logoNumber, int? colorUpId, LogoStore logos) =>
            logos.Find(logoNumber) is { } l ? Png(l, colorUpId, PixelsPerInch) : Results.NotFound());
        api.MapGet("/apis/logo/GetColoredLogoThumbnail", (string? logoNumber, int? colorUpId, LogoStore logos) =>
            logos.Find(logoNumber) is { } l ? Png(l, colorUpId, PixelsPerInch / 3) : Results.NotFound());

        // Upload: the multipart "file" is kept under a new name, which is answered as plain text.
        api.MapPost("/apis/logo/CustomLogo", async (HttpRequest request, LogoStore logos) =>
        {
            var file = request.HasFormContentType ? (await request.ReadFormAsync()).Files.GetFile("file") : null;
            if (file is null || file.Length == 0) return Results.BadRequest("No file was sent.");
            using var bytes = new MemoryStream();
            await file.CopyToAsync(bytes);
            var name = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName).ToLowerInvariant();
            lock (logos.CustomLogos) logos.CustomLogos[name] = bytes.ToArray();
            return Results.Text(name);
        });
        api.MapGet("/apis/logo/CustomLogo", (string? logoName, LogoStore logos) =>
        {
            byte[]? bytes = null;
            lock (logos.CustomLogos) if (logoName is not null) logos.CustomLogos.TryGetValue(logoName, out bytes);
            return bytes is null ? Results.NotFound() : Results.File(bytes, ContentType(logoName!));
        });

        // The colours of a style (a material number finds its style), one material each, with the
        // blank garment's image name.
        api.MapGet("/apis/logo/StyleColors/{styleOrMaterial}", (string styleOrMaterial, CatalogStore catalog) =>
            catalog.FindStyle(styleOrMaterial) is { } style
                ? Results.Ok(style.Colors.Select(c => CatalogStore.MaterialsOf(style, c).First()).Select(m => new ProductSearchResult
                {
                    StyleNumber = style.StyleNumber, BaseMaterial = style.StyleNumber, MaterialNumber = m.Material, MaterialDescription = m.Description,
                    ColorCode = m.Color.Code, ColorDescription = m.Color.Name, Image = m.Image, MannImage = m.Image, DefaultColor = m.Color.IsDefault,
                }).ToList())
                : Results.NotFound());
    }

    /// <summary>The logos of an SAP account; a ship-to has those of its sold-to.</summary>
    private static IEnumerable<AccountLogo> LogosOf(CoreStore core, LogoStore logos, string? sapNumber) =>
        string.IsNullOrEmpty(sapNumber) ? Enumerable.Empty<AccountLogo>()
            : logos.ForAccount(core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == sapNumber)?.BaseAccount ?? sapNumber);

    /// <summary>The logo's placeholder at its size in inches, in the colour-up's colour (else the logo's).</summary>
    private static IResult Png(AccountLogo l, int? colorUpId, int pixelsPerInch) => Results.File(
        PlaceholderPng.Solid(LogoStore.HexFor(l, colorUpId), Math.Max(1, (int)(l.Width * pixelsPerInch)), Math.Max(1, (int)(l.Height * pixelsPerInch))),
        "image/png");

    private static string ContentType(string name) => Path.GetExtension(name).ToLower(CultureInfo.InvariantCulture) switch
    {
        ".jpg" or ".jpeg" => "image/jpeg",
        ".bmp" => "image/bmp",
        ".png" => "image/png",
        _ => "application/octet-stream",
    };
}
