namespace TeltaZa.Client.Models;

/// <summary>A tab of a tab strip: its name (also what the page matches on) and whether it is the selected one.</summary>
public class TabItem
{
    public string Name { get; set; } = string.Empty;
    public bool isSelected { get; set; }
}
