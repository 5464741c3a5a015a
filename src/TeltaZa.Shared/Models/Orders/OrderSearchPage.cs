/*
 * Holds one page of order search results; it starts at page 1 with 50 rows per page.
 */
using System;
using System.Collections.Generic;

namespace TeltaZa.Shared.Models.Orders
{
    public class OrderSearchPage
    {
        public int PageNumber { get; set; } = 1;
        public int RowsPerPage { get; set; } = 50;
        /// <summary>
        /// Rounds up, so 101 results at 50 per page give 2.02 and then 3 pages, and 0 results give
        /// 0 pages.
        /// </summary>
        public int NumberOfPages => (int)Math.Ceiling((double)TotalCount / (double)RowsPerPage);
        public int TotalCount { get; set; }
        public List<OrderSearchResult> Orders { get; set; } = new List<OrderSearchResult>();
    }
}
