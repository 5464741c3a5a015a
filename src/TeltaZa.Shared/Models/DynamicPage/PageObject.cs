/*
 * Holds one content item: image, title, body, headline, button text and link, plus its editor,
 * security flag and activation window. Audience lists start empty.
 */
using System;
using System.Collections.Generic;

namespace TeltaZa.Shared.Models.DynamicPage
{
    public class PageObject
    {
        public string Image { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
        public int? LinkedNodeList { get; set; }
        public string Headline { get; set; } = string.Empty;
        public string ButtonTitle { get; set; } = string.Empty;
        public string Link { get; set; } = string.Empty;
        public string EditedBy { get; set; } = string.Empty;
        public bool IsSecure { get; set; }
        public DateTime? LastEdited { get; set; }
        public DateTime? ActivateDate { get; set; }
        public DateTime? DeactivateDate { get; set; }
        /// <summary>
        /// Unlike PageItemContainer's lists, these are non-nullable and start empty. Here the
        /// sales-organization list is named salesOrganizations, not SalesOrgs, which changes its
        /// JSON member name.
        /// </summary>
        public virtual List<int> customerGroups { get; set; } = new List<int>();
        public virtual List<int> customerTypes { get; set; } = new List<int>();
        public virtual List<string> salesOrganizations { get; set; } = new List<string>();
        public virtual List<int> MenuUserTypes { get; set; } = new List<int>();
    }
}
