/*
 * Lists every hold status and maps a TrackerStatus to the integer written to the database,
 * collapsing all hold variants to a single value.
 */
using System;
using System.Linq;

namespace TeltaZa.Shared.Enums.Orders
{
    public static class TrackerStatusExtension
    {
        public static readonly TrackerStatus[] HoldStatuses = {
            TrackerStatus.OnHold,
            TrackerStatus.OnHoldAvailability,
            TrackerStatus.OnHoldCredit,
            TrackerStatus.OnHoldAddress,
            TrackerStatus.OnHoldLogoDevelopment,
            TrackerStatus.OnHoldLogoApproval
        };

        /// <summary>
        /// Converts the enum to the legacy value that is stored in the database.
        /// </summary>
        public static int ToDatabaseInt(this TrackerStatus status)
        {
            // Linear search over six entries; e.g. OnHoldCredit (22) becomes 2, while Shipped
            // stays 6.
            if (HoldStatuses.Contains(status))
            {
                return (int)TrackerStatus.OnHold;
            }

            return (int)status;
        }
    }
}
