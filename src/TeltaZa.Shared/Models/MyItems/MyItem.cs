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
    /// Deserialised again on every read. A null MaterialLogoJSON gives null; text that is
    /// not valid JSON throws.
    /// </summary>
    public ItemDetail? MaterialLogo => MaterialLogoJSON is null ? null : JsonSerializer.Deserialize<ItemDetail>(MaterialLogoJSON);
}
