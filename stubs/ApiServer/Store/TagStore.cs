// Part of the stand-in backend: the product tags and the classes, types and channels a tag may
// take, seeded from Data/tags.json. One instance per host (DI singleton); SaveTag locks it.
using TeltaZa.Shared.Models.Tags;

namespace ApiServer.Store;

public class TagStore
{
    public List<TETag> Tags { get; set; } = new();
    public List<string> Classes { get; set; } = new();
    public List<string> Types { get; set; } = new();
    public List<string> Channels { get; set; } = new();

    public static TagStore Load() => SeedFile.Load<TagStore>("tags.json");

    /// <summary>The tags not deleted whose chosen text contains the term (any case), by TagId.</summary>
    public List<TETag> Search(string term, Func<TETag, string?> text) => Tags
        .Where(t => t.Deleted != true && (text(t) ?? string.Empty).Contains(term, StringComparison.OrdinalIgnoreCase))
        .OrderBy(t => t.TagId)
        .ToList();
}
