/*
 * Extension helpers that check a named authorization policy in one call and read the account name
 * and numeric account id from a principal's claims.
 */
using Microsoft.AspNetCore.Authorization;
using System.Security.Claims;

namespace TeltaZa.Shared.Authorization
{
    public static class AuthorizationExtensions
    {
        public static async Task<bool> AuthorizedFor(this IAuthorizationService authService, ClaimsPrincipal User, string PolicyName)
        {
            return (await authService.AuthorizeAsync(User, PolicyName)).Succeeded;
        }
        public static string? AccountName(this ClaimsPrincipal User)
        {
            string? value = User.Claims.FirstOrDefault(c => c.Type == "name")?.Value;
            return value;
        }
        public static int AccountID(this ClaimsPrincipal User)
        {
            // The first claim of either type wins; sub "42" returns 42, while a missing claim or
            // "abc" falls through to the exception.
            string? value = User.Claims.FirstOrDefault(c => c.Type == "sub" || c.Type == "subject")?.Value;
            if (value != null && int.TryParse(value, out int id))
                return id;
            throw new Exception("User does not have a valid account id set up in claims.");
        }
    }
}
