using System.Text.Json;
using System.Text.Json.Serialization;
using VelaShell.Services;

namespace VelaShell.Core.Data;

/// <summary>Reads one JSON file of the config folder.</summary>
public static class JsonFile
{
    /// <summary>The file's object; null when there is no file, or when it doesn't parse (logged under <paramref name="callSite"/>).</summary>
    public static TValue? Read<TValue>(string path, string callSite, JsonSerializerOptions? options = null) where TValue : class
    {
        if (!File.Exists(path))
            return null;
        try
        {
            return JsonSerializer.Deserialize<TValue>(File.ReadAllText(path), options);
        }
        catch (JsonException ex)
        {
            FireAndForget.Log(callSite, ex);
            return null;
        }
    }
}

/// <summary>A list of records kept as one JSON file in the config folder.</summary>
public class JsonListStore<T>
{
    private static readonly JsonSerializerOptions Options = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _path;

    public JsonListStore(string path) => _path = path;

    protected List<T> Load() => JsonFile.Read<List<T>>(_path, GetType().Name, Options) ?? [];

    protected void Store(IEnumerable<T> items)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
        File.WriteAllText(_path, JsonSerializer.Serialize(items.ToList(), Options));
    }
}
