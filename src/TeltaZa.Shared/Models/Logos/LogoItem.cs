/*
 * Carries a logo's material, style, color and order details, design text, file, stitch count, size
 * and color-change count. ThreadColors starts as an empty list, so callers can add to it without a
 * null check.
 */
namespace TeltaZa.Shared.Models.Logos;

public class LogoItem
{
	public string? Material { get; set; }

	public string? Style { get; set; }

	public string? ColorCode { get; set; }

	public string? ColorUp { get; set; }

	public string? OrderNumber { get; set; }

	public string? Design { get; set; }

	public string? Description { get; set; }

	public string? File { get; set; }

	public int StitchCount { get; set; }

	public double Height { get; set; }

	public double Width { get; set; }

	public int ColorChanges { get; set; }

	public List<ThreadColor> ThreadColors { get; set; } = new();
}
