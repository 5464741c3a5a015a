// Part of the stand-in backend: reads the seed data files in Data/ (copied next to the server's assembly).
using System.Text.Json;

namespace ApiServer.Store;

public static class SeedFile
{
    public static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web);

    /// <summary>Reads Data/{name} into a fresh T; each call gives new objects, so every host starts from the seed.</summary>
    public static T Load<T>(string name) =>
        JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name)), Options)
        ?? throw new InvalidDataException($"Data/{name} is empty.");
}
