// Part of the stand-in backend: what the menu editor keeps beside the menus of FrameStore — the
// permission presets (seeded from Data/menuadmin.json) and the uploaded menu logos — and the
// editor's walks over FrameStore's menu tree. One instance per host (DI singleton).
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Menus;

namespace ApiServer.Store;

public class MenuAdminStore
{
    public List<PermissionPreset> PermissionPresets { get; set; } = new();
    /// <summary>Uploaded logos by file name: content type and bytes.</summary>
    public Dictionary<string, (string ContentType, byte[] Bytes)> Logos { get; } = new();

    public static MenuAdminStore Load() => SeedFile.Load<MenuAdminStore>("menuadmin.json");

    /// <summary>Every node of the tree, parents before their children.</summary>
    public static IEnumerable<MenuNode> All(IEnumerable<MenuNode> nodes) => nodes.SelectMany(n => All(n.ChildNodes).Prepend(n));

    /// <summary>The list a node with this parent sits in: the roots, or the parent's children (null if no such parent).</summary>
    public static ICollection<MenuNode>? Siblings(FrameStore frame, int? parentId) => parentId is null
        ? frame.Menus
        : All(frame.Menus).FirstOrDefault(n => n.MenuNodeID == parentId)?.ChildNodes;
}
