namespace TeltaZa.Shared.Models.Menus;

/// <summary>
/// The kind of a menu node.
/// </summary>
public enum MenuType
{
    Link,
    Menu
}
