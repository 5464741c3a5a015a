/*
 * Links one keyword to a tag id, held as long here while TETag uses int.
 */
using System;

namespace TeltaZa.Shared.Models.Tags
{
    public class TETagKeywordMap
    {
        public long Id { get; set; }
        public string Keyword { get; set; }
        public long TagId { get; set; }
        public Guid? ChangeGuid { get; set; }
    }
}
