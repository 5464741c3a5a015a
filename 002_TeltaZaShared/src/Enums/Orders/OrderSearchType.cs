namespace TeltaZa.Shared.Enums.Orders
{
    /// <summary>
    /// The explicit numbers keep any stored or transmitted search type values stable.
    /// </summary>
    public enum OrderSearchType
    {
        All = 0,
        WRN = 1,
        PO = 2,
        SoldTo = 3,
        CartID = 4,
        AccountID = 5
    }
}
