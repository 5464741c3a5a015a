/*
 * Validates a sales organization; NotEmpty rejects a code or description that is null, empty or
 * only whitespace.
 */
using FluentValidation;

namespace TeltaZa.Shared.Models.Menus
{
    public class SalesOrgValidator : AbstractValidator<SalesOrganization>
    {
        public SalesOrgValidator()
        {
            RuleFor(x => x.SalesOrg).NotEmpty().WithMessage("Please enter a sales org code.");
            RuleFor(x => x.Description).NotEmpty().WithMessage("Please enter a description for the sales org.");
        }
    }
}
