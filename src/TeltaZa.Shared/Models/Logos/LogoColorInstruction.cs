using System.ComponentModel;

namespace TeltaZa.Shared.Models.Logos;

/// <summary>
/// How the thread colors of a logo are chosen; Extensions.LogoColorUps maps the one-letter codes.
/// </summary>
public enum LogoColorInstruction
{
	[Description("Customer Specific")] CustomerSpecific,
	[Description("Re-Order")] ReOrder,
	[Description("Color Coordinate")] ColorCoordinate,
	[Description("Mono Light")] MonoLight,
	[Description("Mono Dark")] MonoDark,
	[Description("Tone on Tone")] ToneOnTone,
	[Description("Black")] Black,
	[Description("White")] White
}
