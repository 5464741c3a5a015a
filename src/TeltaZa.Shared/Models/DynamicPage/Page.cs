/*
 * Describes a content page with its path and a list of container ids; PrePath derives a folder
 * prefix from PagePath.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.Models.DynamicPage
{
    public class Page
    {
        public int PageId { get; set; }
        public string? PageName { get; set; }
        public string? PagePath { get; set; }

        /// <summary>
        /// Computed and never stored: a PagePath of "about" gives "Content/", while a null or empty
        /// path gives an empty string.
        /// </summary>
        [NotMapped]
        public string PrePath
        {
            get
            {
                if (!string.IsNullOrEmpty(PagePath))
                {
                    return "Content/";
                }
                return string.Empty;
            }
        }

        public List<int> ContainerList { get; set; } = new List<int>();
    }
}
