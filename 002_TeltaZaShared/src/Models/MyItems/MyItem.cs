using System.Text.Json;
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.Models.MyItems;

/// <summary>
/// Previously bought item; the logo details live as raw JSON.
/// </summary>
public class MyItem
{
    public DateTime OrderDate { get; set; }
    public string? OrderNumber { get; set; }
    public int Count { get; set; }
    public string? MaterialDescription { get; set; }
    public string? MaterialLogoJSON { get; set; }
    /// <summary>
    /// Deserialised again on every read. A null MaterialLogoJSON throws, and so does text that is
    /// not valid JSON.
    /// </summary>
    public ItemDetail? MaterialLogo => JsonSerializer.Deserialize<ItemDetail>(MaterialLogoJSON!);
}
