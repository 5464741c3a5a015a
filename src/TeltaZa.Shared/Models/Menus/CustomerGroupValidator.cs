/*
 * Validates a customer group; NotEmpty rejects a code or description that is null, empty or only
 * whitespace.
 */
using FluentValidation;

namespace TeltaZa.Shared.Models.Menus
{
    public class CustomerGroupValidator : AbstractValidator<CustomerGroup>
    {
        public CustomerGroupValidator()
        {
            RuleFor(x => x.CustomerGrp).NotEmpty().WithMessage("Please enter a customer group code.");
            RuleFor(x => x.Description).NotEmpty().WithMessage("Please enter a description for the customer group.");
        }
    }
}
