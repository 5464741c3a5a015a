namespace TeltaZa.Shared.Models.Logos;

/// <summary>
/// A request to develop a new logo from an uploaded file: an image file needs a preferred size
/// and a principal requirement; otherwise the file must be an embroidery file.
/// </summary>
public class LogoDevelopmentForm
{
    private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff" };
    private static readonly string[] EmbroideryExtensions = { ".dst", ".emb", ".pes", ".exp", ".jef", ".vp3", ".hus", ".xxx" };

    public string? LogoFileName { get; set; }
    public string? Size { get; set; }
    public string? PrincipalRequirement { get; set; }

    public bool HasImageFile() => HasExtension(ImageExtensions);

    public bool HasEmbroideryFile() => HasExtension(EmbroideryExtensions);

    private bool HasExtension(string[] extensions) =>
        !string.IsNullOrEmpty(LogoFileName) && extensions.Contains(Path.GetExtension(LogoFileName).ToLowerInvariant());
}
