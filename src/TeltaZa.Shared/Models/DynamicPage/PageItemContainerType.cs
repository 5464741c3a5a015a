namespace TeltaZa.Shared.Models.DynamicPage
{
    /// <summary>
    /// The layout of a container on a dynamic page.
    /// </summary>
    public enum PageItemContainerType
    {
        HeroCarousel,
        FilmStrip,
        HeroCarouselSplitLeft,
        HeroCarouselSplitRight,
        NodeList
    }
}
