/*
 * Holds one material's file name and its logo details; Logos starts null.
 */
namespace TeltaZa.Shared.Models.MyItems;

public class ItemDetail
{
    public string? MaterialNum { get; set; }
    public string? FileName { get; set; }
    public List<LogoDetail> Logos { get; set; } = default!;
}
