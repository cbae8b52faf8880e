/*
 * Builds every stored path under one program folder inside the user's application-data directory.
 * Each getter recomputes its path on every read. Only the application-data root is created on
 * demand, never the program folder or its subfolders.
 */
namespace VelaShell.Services;

/// <summary>The one folder where the program keeps everything it stores.</summary>
public static class AppPaths
{
    public static string ConfigDirectory =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "VelaShell");

    public static string LogDirectory => Path.Combine(ConfigDirectory, "logs");

    public static string SettingsFile => FileIn("settings.json");

    public static string FileIn(string name) => Path.Combine(ConfigDirectory, name);
}
