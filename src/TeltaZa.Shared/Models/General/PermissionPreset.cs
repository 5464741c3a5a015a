namespace TeltaZa.Shared.Models.General;

/// <summary>
/// A named set of the customer groups, customer types, sales organizations and menu user types
/// that may see an item.
/// </summary>
public class PermissionPreset
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public List<int> customerGroups { get; set; } = new();
    public List<int> customerTypes { get; set; } = new();
    public List<string> salesOrganizations { get; set; } = new();
    public List<int> menuUserTypes { get; set; } = new();
}
