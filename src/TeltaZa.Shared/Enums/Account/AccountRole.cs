/*
 * Roles a contact can hold on an account, with display text from each Description attribute.
 * Values are implicit, starting at None = 0, so reordering members changes their numeric values.
 */
using System.ComponentModel;

namespace TeltaZa.Shared.Enums.Account
{
    public enum AccountRole
    {
        [Description("None")]
        None,
        [Description("Customer Service")]
        CustomerService,
        [Description("Sales")]
        Sales,
        [Description("Accounting")]
        Accounting,
        [Description("Marketing")]
        Marketing,
        [Description("Management")]
        Management,
        [Description("Buyer")]
        Buyer,
        [Description("Operations")]
        Operations,
        [Description("Other")]
        Other
    }
}
