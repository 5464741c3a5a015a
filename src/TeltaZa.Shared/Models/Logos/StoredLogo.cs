namespace TeltaZa.Shared.Models.Logos;

/// <summary>
/// A logo kept on file for an SAP account.
/// </summary>
public class StoredLogo
{
	public string? MaterialNumber { get; set; }
	public string? MaterialDescription { get; set; }
}
