/*
 * Describes one menu node in a tree, where ChildNodes holds the nested nodes. Each node has a
 * display order, an optional activation window and audience lists for customer groups, customer
 * types, sales organizations and menu user types. The audience lists start empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.Models.DynamicPage
{
    public class NodeList
    {
        public int PageNodeID { get; set; }
        public int? ParentNodeID { get; set; }
        public int DisplayOrder { get; set; }
        public string?  NodeTitle { get; set; }
        public string? NodeUrl { get; set; } = string.Empty;
        public bool isSecure { get; set; }
        public DateTime? ActivateDate { get; set; }
        public DateTime? DeactivateDate { get; set; }
        /// <summary>
        /// Defaults to local time when the object is built, so a new node reads as edited at
        /// creation.
        /// </summary>
        public DateTime LastEdited { get; set; } = DateTime.Now;
        public string? LastEditedBy { get; set; }
        public string? LogoUrl { get; set; } = string.Empty;
        public PageType PageType { get; set; }
        public int? MenuNodeID { get; set; }
        /// <summary>
        /// Starts as an empty list, so children can be added without a null check.
        /// </summary>
        public ICollection<NodeList> ChildNodes { get; set; } = new List<NodeList>();
        public virtual List<int>? CustomerGroups { get; set; } = new List<int>();
        public virtual List<int>? CustomerTypes { get; set; } = new List<int>();
        public virtual List<string>? SalesOrgs { get; set; } = new List<string>();
        public virtual List<int>? MenuUserTypes { get; set; } = new List<int>();

        /// <summary>
        /// NotMapped leaves this out of the database mapping, so it starts as true on every
        /// instance and is never stored.
        /// </summary>
        [NotMapped]
        public bool isActive { get; set; } = true;
    }
}
