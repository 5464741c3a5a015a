namespace TeltaZa.Shared.Models.Account
{
    /// <summary>
    /// Which logins an account search returns.
    /// </summary>
    public enum LoginState
    {
        Active,
        Inactive,
        All
    }
}
