using System.Text.Json;
using System.Text.Json.Serialization;
using VelaShell.Services;

namespace VelaShell.Core.Data;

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

    protected List<T> Load()
    {
        if (!File.Exists(_path))
            return [];
        try
        {
            return JsonSerializer.Deserialize<List<T>>(File.ReadAllText(_path), Options) ?? [];
        }
        catch (JsonException ex)
        {
            FireAndForget.Log(GetType().Name, ex);
            return [];
        }
    }

    protected void Store(IEnumerable<T> items)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
        File.WriteAllText(_path, JsonSerializer.Serialize(items.ToList(), Options));
    }
}
