namespace TeltaZa.Shared.Models.Invoice;

/// <summary>
/// Sales totals of an account for one date.
/// </summary>
public class Cube
{
    public DateTime CubeDate { get; set; }
    public int Year { get; set; }
    public int Month { get; set; }
    public decimal Total { get; set; }
    public decimal Subtotal { get; set; }
    public decimal Tax { get; set; }
    public decimal Freight { get; set; }
}
