/*
 * Validates a customer type; NotEmpty rejects a code or description that is null, empty or only
 * whitespace.
 */
using FluentValidation;

namespace TeltaZa.Shared.Models.Menus
{
    public class CustomerTypeValidator : AbstractValidator<CustomerType>
    {
        public CustomerTypeValidator()
        {
            RuleFor(x => x.CustType).NotEmpty().WithMessage("Please enter a customer type code.");
            RuleFor(x => x.Description).NotEmpty().WithMessage("Please enter a description for the customer type.");
        }
    }
}
