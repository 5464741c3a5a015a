namespace TeltaZa.Shared.Models.Products
{
    /// <summary>
    /// The kind of a downloadable product image or video.
    /// </summary>
    public enum DnldType
    {
        HighResClear,
        HighResWhite,
        ProductInsideWhite,
        ProductInsideWhiteAuto,
        Lifestyle,
        GIF,
        MP4
    }
}
