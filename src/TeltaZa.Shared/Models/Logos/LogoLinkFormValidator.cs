/*
 * Validates the logo link form: a logo number, a placement and a color instruction must each be
 * given.
 */
using FluentValidation;

namespace TeltaZa.Shared.Models.Logos;

public class LogoLinkFormValidator : AbstractValidator<LogoLinkForm>
{
	public LogoLinkFormValidator()
	{
		RuleFor(x => x.RequestedLogoNumber).NotEmpty().WithMessage("Please enter a logo number.");
		RuleFor(x => x.Placement).NotEmpty().WithMessage("Please select a location for the logo.");
        // For a non-string member, NotEmpty fails on null or on the type's default value.
        RuleFor(x => x.ColorInstruction).NotEmpty().WithMessage("Please select a color instruction for the logo.");
	}
}
