/*
 * Adds a list of color-up records to the logo item fields.
 */
namespace TeltaZa.Shared.Models.Logos;

public class LogoColorUps : LogoItem
{
	public List<ColorUp> ColorUps { get; set; }
}
