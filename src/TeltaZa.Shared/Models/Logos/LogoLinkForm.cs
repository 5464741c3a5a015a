/*
 * Form model that links a requested logo number, its placement and a color instruction to a cart
 * and cart line by their decimal IDs. It has value-style equality and a hash code built from the
 * same six fields.
 */
using FluentValidation;

namespace TeltaZa.Shared.Models.Logos;

public class LogoLinkForm
{
	public decimal ID { get; set; } = default!;
	
	public decimal CartID { get; set; } = default!;
	
	public decimal CartDetailID { get; set; } = default!;
	
	public string RequestedLogoNumber { get; set; } = default!;
	
	public string Placement { get; set; } = default!;

	public LogoColorInstruction? ColorInstruction { get; set; } = default!;

	/// <summary>
	/// Two forms are equal only when all six fields match; this overload takes a LogoLinkForm, not
	/// object.
	/// </summary>
	public bool Equals(LogoLinkForm other)
	{
		return ID == other.ID &&
			CartID == other.CartID &&
			CartDetailID == other.CartDetailID &&
			RequestedLogoNumber == other.RequestedLogoNumber &&
			Placement == other.Placement &&
            ColorInstruction == other.ColorInstruction;
	}

	/// <summary>
	/// XORs the six field hashes, so forms equal under Equals get the same hash and field order
	/// does not change the result.
	/// </summary>
	public override int GetHashCode()
	{
		return ID.GetHashCode() ^
			CartID.GetHashCode() ^
			CartDetailID.GetHashCode() ^
			RequestedLogoNumber.GetHashCode() ^
			Placement.GetHashCode() ^
			ColorInstruction.GetHashCode();
	}
}
