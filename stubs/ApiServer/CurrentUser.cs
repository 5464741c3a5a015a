// Part of the stand-in backend: who is calling, from the sign-in stand-in's cookie.
using System.Security.Claims;
using ApiServer.Store;

namespace ApiServer;

public static class CurrentUserExtensions
{
    /// <summary>The signed-in caller's login from the store, or null when signed out.</summary>
    public static UserLogin? CurrentUser(this HttpContext context)
    {
        var sub = context.User.FindFirstValue("sub");
        return int.TryParse(sub, out var id) ? context.RequestServices.GetRequiredService<CoreStore>().FindAccount(id) : null;
    }
}
