/*
 * Order tracking stages with display text. Hold sub-reasons use values 21 to 25 beside the plain
 * OnHold = 2, so numeric order does not follow stage order; ToDatabaseInt folds every hold variant
 * to 2.
 */
using System.ComponentModel;

namespace TeltaZa.Shared.Enums.Orders
{
    public enum TrackerStatus
    {
        [Description("Received")]
        Received = 1,
        [Description("On Hold")]
        OnHold = 2,
        /// <summary>
        /// Sorting by numeric value puts these after ReadyForPickup = 7.
        /// </summary>
        [Description("On Hold - Availability Issue")]
        OnHoldAvailability = 21,
        [Description("On Hold - Credit Issue")]
        OnHoldCredit = 22,
        [Description("On Hold - Review Address")]
        OnHoldAddress = 23,
        [Description("On Hold - Logo in Development")]
        OnHoldLogoDevelopment = 24,
        [Description("On Hold - Need Logo Approval")]
        OnHoldLogoApproval = 25,
        [Description("Confirmed")]
        Confirmed = 3,
        [Description("In Production")]
        InProduction = 4,
        [Description("Partially Shipped")]
        PartiallyShipped = 5,
        [Description("Shipped")]
        Shipped = 6,
        [Description("Ready for Pickup")]
        ReadyForPickup = 7
    }
}
