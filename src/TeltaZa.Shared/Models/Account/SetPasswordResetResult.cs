namespace TeltaZa.Shared.Models.Account
{
    /// <summary>
    /// Outcome of a password reset request: whether a token was set and the email sent.
    /// </summary>
    public class SetPasswordResetResult
    {
        public bool TokenSet { get; set; }
        public bool EmailSent { get; set; }
    }
}
