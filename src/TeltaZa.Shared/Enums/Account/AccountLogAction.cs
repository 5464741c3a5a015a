/*
 * Kinds of account log entries, with Description text for display; Update displays as Edited.
 */
using System.ComponentModel;

namespace TeltaZa.Shared.Enums.Account
{
    public enum AccountLogAction
    {
        [Description("Create")]
        Create,
        [Description("Edited")]
        Update,
        [Description("Activate")]
        Activate,
        [Description("Deactivate")]
        Deactivate,
    }
}
