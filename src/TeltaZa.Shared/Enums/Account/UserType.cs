/*
 * User categories identified by explicit, non-contiguous numeric values.
 */
namespace TeltaZa.Shared.Enums.Account
{
    public enum UserType
    {
        Administrator = 1,
        SalesRepresentative = 21,
        Customer = 31
    }
}
