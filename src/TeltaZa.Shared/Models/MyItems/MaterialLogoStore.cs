/*
 * Stored row, keyed by ID through [Key], that holds a material-logo value as text.
 */
using System.Text.Json;
using System.ComponentModel.DataAnnotations;

namespace TeltaZa.Shared.Models.MyItems;

public class MaterialLogoStore
{
    [Key]
    public long ID { get; set; }
    public string? MaterialLogo { get; set; }
}
