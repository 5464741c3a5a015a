/*
 * Lists reseller categories for a country and language; Categories is null until assigned.
 */
using System.Collections.Generic;

namespace TeltaZa.Shared.Models.Credit
{
    public class ResellersSelection
    {
        public string? Country { get; set; }
        public string? Language { get; set; }
        public List<ResellerCategory> Categories { get; set; }
    }
}
