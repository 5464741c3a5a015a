// Part of the stand-in backend: the site's menus, content pages with their layout containers, and
// node lists (the footer's among them), seeded from Data/frame.json. One instance per host (DI
// singleton). Who sees a node, container or item is decided by Audience.
using TeltaZa.Shared.Models.DynamicPage;
using TeltaZa.Shared.Models.Menus;

namespace ApiServer.Store;

public class FrameStore
{
    /// <summary>Top-level menu nodes with their children.</summary>
    public List<MenuNode> Menus { get; set; } = new();
    public List<Page> Pages { get; set; } = new();
    /// <summary>Every page's containers; a page lists its own in ContainerList.</summary>
    public List<PageItemContainer> Containers { get; set; } = new();
    /// <summary>Top-level node lists (ParentNodeID null) with their nodes.</summary>
    public List<NodeList> NodeLists { get; set; } = new();

    public static FrameStore Load() => SeedFile.Load<FrameStore>("frame.json");

    public Page? FindPage(string path) =>
        Pages.FirstOrDefault(p => string.Equals(p.PagePath, path, StringComparison.OrdinalIgnoreCase));

    /// <summary>A top-level node list by id, or by title ("footer" finds "Footer").</summary>
    public NodeList? FindNodeList(string idOrTitle) =>
        NodeLists.FirstOrDefault(n => int.TryParse(idOrTitle, out var id)
            ? n.PageNodeID == id
            : string.Equals(n.NodeTitle, idOrTitle, StringComparison.OrdinalIgnoreCase));
}

/// <summary>
/// Who is asking: the customer account's sales org, group and type, the user's menu user type
/// (by role; "Guest" when signed out) and whether they are signed in. An audience list that is
/// empty admits everyone; otherwise it must hold the caller's value. Dated entries show from
/// ActivateDate until DeactivateDate; secure ones only to signed-in users.
/// </summary>
public record Audience(string SalesOrg, int CustomerGroup, int CustomerType, int MenuUserType, bool IsSignedIn)
{
    public bool Admits(IEnumerable<int>? groups, IEnumerable<int>? types, IEnumerable<string>? salesOrgs, IEnumerable<int>? userTypes, bool isSecure = false) =>
        (groups is null || !groups.Any() || groups.Contains(CustomerGroup))
        && (types is null || !types.Any() || types.Contains(CustomerType))
        && (salesOrgs is null || !salesOrgs.Any() || salesOrgs.Contains(SalesOrg))
        && (userTypes is null || !userTypes.Any() || userTypes.Contains(MenuUserType))
        && (!isSecure || IsSignedIn);

    public static bool IsCurrent(DateTime? activate, DateTime? deactivate) =>
        (activate is null || activate <= DateTime.Now) && (deactivate is null || deactivate > DateTime.Now);

    /// <summary>The nodes the caller may see, with their children filtered the same way.</summary>
    public List<MenuNode> Filter(IEnumerable<MenuNode> nodes) => nodes
        .Where(n => IsCurrent(n.ActivateDate, n.DeactivateDate) && Admits(n.CustomerGroups, n.CustomerTypes, n.SalesOrgs, n.MenuUserTypes, n.isSecure))
        .OrderBy(n => n.DisplayOrder)
        .Select(n => new MenuNode
        {
            MenuNodeID = n.MenuNodeID, ParentNodeID = n.ParentNodeID, DisplayOrder = n.DisplayOrder, NodeTitle = n.NodeTitle,
            NodeUrl = n.NodeUrl, LogoUrl = n.LogoUrl, MenuType = n.MenuType, isSecure = n.isSecure, TagIds = n.TagIds,
            ChildNodes = Filter(n.ChildNodes),
        })
        .ToList();

    public List<NodeList> Filter(IEnumerable<NodeList> nodes) => nodes
        .Where(n => IsCurrent(n.ActivateDate, n.DeactivateDate) && Admits(n.CustomerGroups, n.CustomerTypes, n.SalesOrgs, n.MenuUserTypes, n.isSecure))
        .OrderBy(n => n.DisplayOrder)
        .Select(n => new NodeList
        {
            PageNodeID = n.PageNodeID, ParentNodeID = n.ParentNodeID, DisplayOrder = n.DisplayOrder, NodeTitle = n.NodeTitle,
            NodeUrl = n.NodeUrl, LogoUrl = n.LogoUrl, PageType = n.PageType, MenuNodeID = n.MenuNodeID, isSecure = n.isSecure,
            ChildNodes = Filter(n.ChildNodes),
        })
        .ToList();

    /// <summary>The containers the caller may see, each with the items it may see.</summary>
    public List<PageItemContainer> Filter(IEnumerable<PageItemContainer> containers) => containers
        .Where(c => Admits(c.customerGroups, c.customerTypes, c.SalesOrgs, c.MenuUserTypes, c.isSecure))
        .OrderBy(c => c.DisplayOrder)
        .Select(c => new PageItemContainer
        {
            Id = c.Id, Name = c.Name, ContainerType = c.ContainerType, DisplayOrder = c.DisplayOrder, isSecure = c.isSecure,
            Items = c.Items.Where(i => IsCurrent(i.ActivateDate, i.DeactivateDate)
                && Admits(i.customerGroups, i.customerTypes, i.salesOrganizations, i.MenuUserTypes, i.IsSecure)).ToList(),
        })
        .ToList();
}
