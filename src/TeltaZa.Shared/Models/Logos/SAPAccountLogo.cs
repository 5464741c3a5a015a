namespace TeltaZa.Shared.Models.Logos;

/// <summary>
/// A logo found by the logo search of an SAP account.
/// </summary>
public class SAPAccountLogo
{
	public string MaterialNumber { get; set; } = string.Empty;
	public string MaterialDescription { get; set; } = string.Empty;
	public string? FileName { get; set; }
	public long? CustomerNumber { get; set; }
	public int StitchCount { get; set; }
}
