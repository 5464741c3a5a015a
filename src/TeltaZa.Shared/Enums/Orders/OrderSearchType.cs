/*
 * Field an order search matches on, with None = 0 as default.
 */
namespace TeltaZa.Shared.Enums.Orders
{
    public enum OrderSearchType
    {
        None = 0,
        ExtranetOrderReferenceNo = 1,
        OriginatingOrderNo = 2,
        SoldTo = 3,
        CartID = 4,
        AccountID = 5
    }
}
