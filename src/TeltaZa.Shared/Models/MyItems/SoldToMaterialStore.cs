/*
 * Links an order's number, date, sold-to and ship-to to MaterialStoreID, which has the same long
 * type as MaterialLogoStore.ID.
 */
using System.Text.Json;
using System.ComponentModel.DataAnnotations;

namespace TeltaZa.Shared.Models.MyItems;

public class SoldToMaterialStore
{
    [Key]
    public int id { get; set; }
    public string? OrderNumber { get; set; }
    public DateTime OrderDate { get; set; }
    public string? SoldTo { get; set; }
    public string? ShipTo { get; set; }
    public long MaterialStoreID { get; set; }
}
