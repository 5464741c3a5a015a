namespace TeltaZa.Shared.Models.DynamicPage
{
    /// <summary>
    /// Whether a node list is a menu or a navigation menu.
    /// </summary>
    public enum PageType
    {
        Menu,
        NavigationMenu
    }
}
