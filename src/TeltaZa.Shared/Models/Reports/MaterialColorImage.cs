namespace TeltaZa.Shared.Models.Reports;

/// <summary>
/// The logo placements of a garment material and colour, as the order item reads them from
/// apis/logo/training/MaterialColor/{materialColor}. No caller reads a member of it yet.
/// </summary>
public class MaterialColorImage
{
}
