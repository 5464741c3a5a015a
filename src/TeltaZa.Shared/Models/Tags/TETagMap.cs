/*
 * Links a material number to a tag id; the Key attribute marks id as the primary key for data
 * annotation mapping.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TeltaZa.Shared.Models.Tags
{
    public class TETagMap
    {
        [Key]
        public int id { get; set; }
        public string MaterialNumber { get; set; }
        public int TagID { get; set; }
        public Guid? ChangeGuid { get; set; }
    }
}
