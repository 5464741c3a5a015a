namespace TeltaZa.Shared.Models.Logos;

/// <summary>
/// How a logo is added to the cart: a logo of the account, a new logo to develop, or a link to a
/// logo already requested.
/// </summary>
public enum LogoAdditionType
{
    AccountLogo,
    NewLogoDevelopment,
    LogoDevelopment_ExistingLink
}
