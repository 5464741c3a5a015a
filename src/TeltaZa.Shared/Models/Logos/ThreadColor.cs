namespace TeltaZa.Shared.Models.Logos;

/// <summary>
/// One thread color of a logo, in stitching order.
/// </summary>
public class ThreadColor
{
	public int Sequence { get; set; }
	public string? Code { get; set; }
	public string? Description { get; set; }
}
