/*
 * Holds paging counts set by the caller and derives a range label plus two strings that read
 * disabled when there is no previous or next page.
 */
using System;

namespace TeltaZa.Shared.Models.Shared
{
    public class PaginationInfo
    {
        public int CurrentPage { get; set; }
        public int TotalPages { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }

        public string Range
        {
            // Start is (page - 1) x size + 1, and the end is capped at TotalCount. Page 3 of size
            // 20 with 45 items gives Showing 41 to 45 of 45, and zero items gives Showing 0 to 0
            // of 0.
            get => "Showing " + ((TotalCount > 0) ? (((CurrentPage * PageSize) - PageSize) + 1) : 0) + " to " + (((CurrentPage * PageSize) > TotalCount) ? TotalCount : (CurrentPage * PageSize)) + " of " + TotalCount;
        }
        public bool HasPrevious { get; set; }
        public bool HasNext { get; set; }
        public string HasPreviousTxt
        {
            get
            {
                if (!HasPrevious)
                    return "disabled";
                return "";
            }
        }
        public string HasNextTxt
        {
            get
            {
                if (!HasNext)
                    return "disabled";
                return "";
            }
        }


    }
}
