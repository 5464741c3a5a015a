/*
 * Holds one tag record: its text, classification, channel and search flag, sort order and help
 * text, an activation window, edit audit fields, nullable active and deleted flags, and a change
 * GUID.
 */
using System;

namespace TeltaZa.Shared.Models.Tags
{
    public class TETag
    {
        /// <summary>
        /// Stays 0 until a stored id is assigned.
        /// </summary>
        public int TagId { get; set; } = 0;

        /// <summary>
        /// Also known as Keywords in Sitefinity
        /// </summary>
        public string Tag { get; set; }

        public string TagDescription { get; set; }

        public string TagClass { get; set; } = string.Empty;
        public string TagType { get; set; } = string.Empty;

        public string Channel { get; set; } = string.Empty;

        public bool? SiteSearchable { get; set; }

        /// <summary>
        /// Tags in Sitefinity
        /// </summary>
        public string Keywords { get; set; }

        public int? ListSortOrder { get; set; }

        public string FilterHelp { get; set; }

        /// <summary>
        /// ActivateDate and DeactivateDate are independent, and nothing here checks that one
        /// precedes the other or that either is set.
        /// </summary>
        public DateTime? ActivateDate { get; set; }

        public DateTime? DeactivateDate { get; set; }

        public string SourceTable { get; set; }

        public string MaterialNumberField { get; set; }

        public string DataSource { get; set; }

        public string LastEditedBy { get; set; }

        public DateTime? LastEditedDate { get; set; }

        public bool? Active { get; set; }

        public bool? Deleted { get; set; }
        public Guid? ChangeGuid { get; set; }
    }
}
