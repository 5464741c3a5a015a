// Part of the stand-in backend: the logos on file per SAP account (number, description, stitch
// count, size, thread colours and a couple of colour-ups each), seeded from Data/logos.json, plus
// the logo files uploaded while the server runs. Logo art is not available to the stand-in: images
// are plain placeholder PNGs in the logo's or colour-up's colour (PlaceholderPng). One instance per
// host (DI singleton).
using System.IO.Compression;
using System.Text.Json.Serialization;
using TeltaZa.Shared.Models.Logos;

namespace ApiServer.Store;

public class LogoStore
{
    public List<AccountLogo> Logos { get; set; } = new();
    /// <summary>Uploaded logo files by their stored name (the logo drop's CustomLogo).</summary>
    [JsonIgnore] public Dictionary<string, byte[]> CustomLogos { get; } = new();

    public static LogoStore Load() => SeedFile.Load<LogoStore>("logos.json");

    /// <summary>A logo by number; a number with other characters matches on its digits.</summary>
    public AccountLogo? Find(string? number)
    {
        if (string.IsNullOrEmpty(number)) return null;
        var digits = new string(number.Where(char.IsDigit).ToArray());
        return Logos.FirstOrDefault(l => l.Number == number || l.Number == digits);
    }

    /// <summary>The logos of an SAP account (its sold-to number).</summary>
    public IEnumerable<AccountLogo> ForAccount(string sapAccount) => Logos.Where(l => l.Account == sapAccount);

    /// <summary>Logos whose number or description contains the text.</summary>
    public IEnumerable<AccountLogo> Search(string text) => Logos.Where(l =>
        l.Number.Contains(text, StringComparison.OrdinalIgnoreCase) || l.Description.Contains(text, StringComparison.OrdinalIgnoreCase));

    public static StoredLogo ToStored(AccountLogo l) => new() { MaterialNumber = l.Number, MaterialDescription = l.Description };

    public static SAPAccountLogo ToSAPAccountLogo(AccountLogo l) => new()
    {
        MaterialNumber = l.Number, MaterialDescription = l.Description, FileName = l.FileName,
        CustomerNumber = long.Parse(l.Account), StitchCount = l.StitchCount,
    };

    /// <summary>The logo with its colour-ups, for a garment material (style + colour code).</summary>
    public static LogoColorUps ToColorUps(AccountLogo l, string? materialColor) => new()
    {
        Material = materialColor, Style = materialColor?.Length >= 8 ? materialColor[..8] : materialColor,
        ColorCode = materialColor?.Length > 8 ? materialColor[8..] : null, Design = l.Number, Description = l.Description,
        File = l.FileName, StitchCount = l.StitchCount, Height = l.Height, Width = l.Width, ColorChanges = l.ThreadColors.Count,
        ThreadColors = l.ThreadColors,
        ColorUps = l.ColorUps.Select(c => new ColorUp
        {
            Id = c.Id, AccountNumber = l.Account, Position = c.Position, Color = c.Color, CCCode = c.CCCode, GroupId = l.Number,
            ThreadColors = c.ThreadColors,
        }).ToList(),
    };

    /// <summary>The colour a logo's placeholder image is drawn in: the colour-up's, else the logo's.</summary>
    public static string HexFor(AccountLogo l, int? colorUpId) =>
        l.ColorUps.FirstOrDefault(c => c.Id == colorUpId)?.Hex ?? l.Hex;
}

/// <summary>A logo on file. Account: the SAP sold-to it belongs to. Height and Width in inches.</summary>
public class AccountLogo
{
    public string Number { get; set; } = string.Empty;
    public string Account { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public int StitchCount { get; set; }
    public double Height { get; set; }
    public double Width { get; set; }
    /// <summary>The logo's main colour (#RRGGBB), used for its placeholder image.</summary>
    public string Hex { get; set; } = "#000000";
    public List<ThreadColor> ThreadColors { get; set; } = new();
    public List<LogoColorUp> ColorUps { get; set; } = new();
    /// <summary>The logo's image file name (as /emb_trueviews/{FileName} serves it).</summary>
    public string FileName => Number + ".png";
}

/// <summary>A colour-up of a logo: Id unique over all logos, Position a placement code, Color the
/// garment colour code it is meant for, Hex the colour its placeholder image is drawn in.</summary>
public class LogoColorUp
{
    public int Id { get; set; }
    public string Position { get; set; } = string.Empty;
    public string Color { get; set; } = string.Empty;
    public string CCCode { get; set; } = string.Empty;
    public string Hex { get; set; } = "#000000";
    public List<ThreadColor> ThreadColors { get; set; } = new();
}

/// <summary>Writes a plain one-colour PNG (RGB, 8 bits per channel) with no image package.</summary>
public static class PlaceholderPng
{
    private static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
    {
        var c = (uint)n;
        for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
        return c;
    }).ToArray();

    /// <summary>A width × height PNG filled with the colour "#RRGGBB" (black when it can't be read).</summary>
    public static byte[] Solid(string hex, int width, int height)
    {
        var rgb = hex.TrimStart('#') is { Length: 6 } h && int.TryParse(h, System.Globalization.NumberStyles.HexNumber, null, out var v)
            ? new[] { (byte)(v >> 16), (byte)(v >> 8), (byte)v } : new byte[3];
        var raw = new byte[(1 + width * 3) * height];
        for (var y = 0; y < height; y++)
            for (var x = 0; x < width; x++)
                Array.Copy(rgb, 0, raw, y * (1 + width * 3) + 1 + x * 3, 3);
        using var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);

        using var png = new MemoryStream();
        png.Write([0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A]);
        var ihdr = new byte[13];
        BigEndian(ihdr, 0, (uint)width);
        BigEndian(ihdr, 4, (uint)height);
        ihdr[8] = 8; // bit depth
        ihdr[9] = 2; // colour type RGB
        Chunk(png, "IHDR", ihdr);
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    private static void Chunk(Stream s, string type, byte[] data)
    {
        var head = new byte[8];
        BigEndian(head, 0, (uint)data.Length);
        System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
        s.Write(head);
        s.Write(data);
        var crc = 0xFFFFFFFFu;
        foreach (var b in head.AsSpan(4).ToArray().Concat(data)) crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
        var tail = new byte[4];
        BigEndian(tail, 0, crc ^ 0xFFFFFFFFu);
        s.Write(tail);
    }

    private static void BigEndian(byte[] b, int at, uint v)
    {
        b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
    }
}
