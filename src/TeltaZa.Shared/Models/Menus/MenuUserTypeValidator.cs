using FluentValidation;

namespace TeltaZa.Shared.Models.Menus
{
    public class MenuUserTypeValidator : AbstractValidator<MenuUserType>
    {
        /// <summary>
        /// Both fields are required; the type is a number, as the permissions picker reads it.
        /// </summary>
        public MenuUserTypeValidator()
        {
            RuleFor(x => x.UserType).Cascade(CascadeMode.Stop).NotEmpty().WithMessage("Please enter a menu user type code.")
                .Must(x => int.TryParse(x, out _)).WithMessage("The menu user type code must be a number.");
            RuleFor(x => x.Description).NotEmpty().WithMessage("Please enter a description for the menu user type.");
        }
    }
}
