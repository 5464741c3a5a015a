/*
 * Holds one color-up record for an account, with position, color, code, group, timestamps and
 * thread colors; ThreadColors stays null until assigned.
 */
using FluentValidation;

namespace TeltaZa.Shared.Models.Logos;

public class ColorUp
{
	public int Id { get; set; }

	public string? AccountNumber { get; set; }

	public string? Position { get; set; }

	public string? Color { get; set; }

	public string? CCCode { get; set; }

	public string? GroupId { get; set; }

	public DateTime? DateCreated { get; set; }

	public DateTime? DateLastModified { get; set; }

	public List<ThreadColor> ThreadColors {get; set;}
}
