namespace TeltaZa.Client.Code;

public static class ImageExtensions
{
    /// <summary>
    /// The image-server name of a fan-shop product: the blank's image (MannImage) with the logo
    /// applied, named image + "_" + logo number.
    /// </summary>
    public static string GetFSImage(this string mannImage, string logoNumber) => $"{mannImage}_{logoNumber}";
}
