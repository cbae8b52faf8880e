/*
 * Persists the application settings as indented JSON in a single file. Load builds the service
 * from the file, falling back to default settings when the read yields nothing. The constructor
 * hooks Save to change events of the settings and of their terminal-behavior part, so every
 * property change rewrites the whole file synchronously on the changing thread.
 */
using System.ComponentModel;
using System.Text.Json;
using VelaShell.Core.Data;
using VelaShell.Core.Models;

namespace VelaShell.Services;

public interface ISettingsService
{
    AppSettings Settings { get; }

    void Save();
}

/// <summary>Keeps the settings in one JSON file, read at start and written on every change.</summary>
public sealed class JsonSettingsService : ISettingsService
{
    private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };
    private readonly string _path;

    private JsonSettingsService(string path, AppSettings settings)
    {
        _path = path;
        Settings = settings;
        ((INotifyPropertyChanged)settings).PropertyChanged += (_, _) => Save();
        // The nested terminal settings raise their own events, so they need a separate
        // subscription to be saved.
        settings.TerminalBehavior.PropertyChanged += (_, _) => Save();
    }

    public AppSettings Settings { get; }

    public static JsonSettingsService Load(string path)
    {
        // A null result from the read, such as a missing file, gives fresh default settings.
        return new JsonSettingsService(path, JsonFile.Read<AppSettings>(path, nameof(JsonSettingsService), Options) ?? new AppSettings());
    }

    public void Save()
    {
        // Creates the folder first so the first save works on a clean machine; the path must
        // include a directory part.
        Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
        File.WriteAllText(_path, JsonSerializer.Serialize(Settings, Options));
    }
}
