/*
 * Validates a menu node: when a deactivation date is set, it must be strictly later than the
 * activation date, so equal dates fail.
 */
using FluentValidation;

namespace TeltaZa.Shared.Models.Menus
{
    public class MenuNodeValidator : AbstractValidator<MenuNode>
    {
        public MenuNodeValidator()
        {
            When(z => z.DeactivateDate != null, () =>
            {
                RuleFor(x => x.DeactivateDate)
                    .GreaterThan(y => y.ActivateDate)
                    .WithMessage("Deactivation Date must be greater than Activaiton Date");
            });            
        }        
    }
}
