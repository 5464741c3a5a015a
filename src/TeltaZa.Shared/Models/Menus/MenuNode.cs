/*
 * Models one menu entry that can be stored and nested through ParentNodeID and ChildNodes, with a
 * display order, title, URL, logo, menu type and activation window. It carries lists of customer
 * group, customer type, user type and tag IDs plus sales org codes. ToNodeList turns the node into
 * a NodeList of page type Menu and uses the tag-extended URL in place of the plain one.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using FluentValidation;
using TeltaZa.Shared.Models.DynamicPage;

namespace TeltaZa.Shared.Models.Menus;

public class MenuNode
{
    public int MenuNodeID { get; set; }
    public int? ParentNodeID { get; set; }
    public int DisplayOrder { get; set; }
    public string NodeTitle { get; set; }
    public bool isSecure { get; set; } = false;
    public string NodeUrl { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to local time when the object is constructed.
    /// </summary>
    public DateTime LastEdited {get; set;} = DateTime.Now;

    public string LogoUrl { get; set; } = string.Empty;

    public MenuType MenuType { get; set; }

    public DateTime? ActivateDate { get; set; }
    public DateTime? DeactivateDate { get; set; }
    /// <summary>
    /// isActive and isLoading are excluded from the entity mapping, so they are never saved or
    /// loaded and hold only state set at run time.
    /// </summary>
    [NotMapped]
    public bool isActive { get; set; }
    [NotMapped]
    public bool isLoading { get; set; }
    public string? LastEditedBy { get; set; }

    public ICollection<MenuNode> ChildNodes { get; set; } = new List<MenuNode>();
    public virtual List<int> CustomerGroups { get; set; } = new ();
    public virtual List<int> CustomerTypes { get; set; } = new ();
    public virtual List<string> SalesOrgs { get; set; } = new ();
    public virtual List<int> MenuUserTypes { get; set; } = new();
    public virtual List<int> TagIds {  get; set; } = new ();

    /// <summary>
    /// Appends "TagIDs={id}&amp;" for each tag directly onto NodeUrl with no separator. For NodeUrl
    /// "/x?" and tags 3 and 7 it gives "/x?TagIDs=3&amp;TagIDs=7&amp;". With no tags it returns
    /// NodeUrl unchanged.
    /// </summary>
    [NotMapped]
    public string NodeUrlWTags
    {
        get
        {
            string url = NodeUrl;
            TagIds.ForEach(t => { url += $"TagIDs={t}&";});

            return url;
        }
    }

    /// <summary>
    /// Copies the display fields one-to-one into the NodeList.
    /// </summary>
    public NodeList ToNodeList()
    {
        var nodeList = new NodeList
        {
            PageNodeID = MenuNodeID,
            ParentNodeID = ParentNodeID,
            PageType = PageType.Menu,
            DisplayOrder = DisplayOrder,
            NodeTitle = NodeTitle,
            NodeUrl = NodeUrlWTags,
            LogoUrl = LogoUrl,
            isSecure = isSecure
        };

        return nodeList;
    }
}
