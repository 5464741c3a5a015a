using FluentValidation;

namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// A line logo needs its logo material and its placement.
/// </summary>
public class LineLogoValidator : AbstractValidator<LineLogo>
{
    public LineLogoValidator()
    {
        RuleFor(x => x.LogoMaterial).NotEmpty().WithMessage("Please select a logo.");
        RuleFor(x => x.LogoField1).NotEmpty().WithMessage("Please select a location for the logo.");
    }
}
