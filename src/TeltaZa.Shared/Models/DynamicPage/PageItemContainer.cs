/*
 * Groups PageObject items under a container type, with a display order, a security flag and
 * audience lists. Clone copies the container by writing it to JSON and reading it back with
 * System.Text.Json. So the copy holds only the members that serializer both writes and reads.
 */
using System.Collections.Generic;

namespace TeltaZa.Shared.Models.DynamicPage
{
    public class PageItemContainer
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public PageItemContainerType ContainerType { get; set; }
        public int DisplayOrder { get; set; }
        /// <summary>
        /// Items start as an empty list, so a new container has no content until objects are added.
        /// </summary>
        public virtual List<PageObject> Items { get; set; } = new List<PageObject>();
        public bool isSecure { get; set; }
        /// <summary>
        /// These audience lists are nullable, so a JSON null or an assignment can leave them null
        /// and readers must allow for that.
        /// </summary>
        public virtual List<int>? customerGroups { get; set; } = new List<int>();
        public virtual List<int>? customerTypes { get; set; } = new List<int>();
        public virtual List<string>? SalesOrgs { get; set; } = new List<string>();
        public virtual List<int>? MenuUserTypes { get; set; } = new List<int>();

        /// <summary>A deep copy: its items and audience lists are copies too.</summary>
        public PageItemContainer Clone() =>
            System.Text.Json.JsonSerializer.Deserialize<PageItemContainer>(System.Text.Json.JsonSerializer.Serialize(this))!;
    }
}
