using System.Diagnostics;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;
using VelaShell.Core.Resources;

namespace VelaShell.Services.Update;

/// <summary>What the update feed offers: a version and the files that make it.</summary>
public sealed record UpdateManifest(string Version, IReadOnlyList<UpdateAsset> Assets);

/// <summary>
/// Updates the program from the feed the settings name: asks for the manifest, downloads and checks each file (size, SHA-256),
/// replaces the program's files under a journal, starts the new version; a journal left by a broken update puts the old files back.
/// </summary>
public sealed class UpdateService(ISettingsService settings)
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(30) };
    private UpdateManifest? _ready;

    /// <summary>The folder of the program's files.</summary>
    public string InstallDirectory { get; set; } = AppContext.BaseDirectory;

    public static Version CurrentVersion => typeof(UpdateService).Assembly.GetName().Version ?? new Version(1, 0, 0);
    private static string UpdatesDirectory => AppPaths.FileIn("updates");
    private static string JournalPath => Path.Combine(UpdatesDirectory, "journal.json");
    public bool HasJournal => File.Exists(JournalPath);

    /// <summary>Downloads a newer version when the feed has one; its status text, and whether it is ready to apply.</summary>
    public async Task<(string Status, bool Ready)> CheckAsync(CancellationToken cancellationToken = default)
    {
        var feed = new Uri(settings.Settings.UpdateFeedUrl);
        var manifest = await Http.GetFromJsonAsync<UpdateManifest>(feed, new JsonSerializerOptions(JsonSerializerDefaults.Web), cancellationToken)
            ?? throw new InvalidDataException(Strings.Get("Update_BadManifest"));
        if (Version.Parse(manifest.Version) <= CurrentVersion)
            return (Strings.Format("Update_UpToDate", CurrentVersion.ToString(3)), false);
        var staging = Path.Combine(UpdatesDirectory, manifest.Version);
        Directory.CreateDirectory(staging);
        foreach (var asset in manifest.Assets)
        {
            var bytes = await Http.GetByteArrayAsync(new Uri(feed, $"{manifest.Version}/{Uri.EscapeDataString(asset.Name)}"), cancellationToken);
            if (bytes.Length != asset.Size || !Convert.ToHexString(SHA256.HashData(bytes)).Equals(asset.Sha256, StringComparison.OrdinalIgnoreCase))
            {
                Directory.Delete(staging, recursive: true);
                throw new InvalidDataException(Strings.Format("Update_ChecksumError", asset.Name));
            }
            await File.WriteAllBytesAsync(Path.Combine(staging, asset.Name), bytes, cancellationToken);
        }
        _ready = manifest;
        return (Strings.Format("Update_Ready", manifest.Version), true);
    }

    /// <summary>Replaces the program's files with the downloaded ones, the journal first, then starts the new version.</summary>
    public void Apply()
    {
        var manifest = _ready ?? throw new InvalidOperationException(Strings.Get("Update_NothingReady"));
        var staging = Path.Combine(UpdatesDirectory, manifest.Version);
        var backup = Path.Combine(staging, "backup");
        Directory.CreateDirectory(backup);
        var journal = new UpdateJournal
        {
            Phase = "applying",
            UpdaterDirectory = staging,
            Files = manifest.Assets.Select(a => new UpdateJournalFile { Path = Path.Combine(InstallDirectory, a.Name), Existed = File.Exists(Path.Combine(InstallDirectory, a.Name)) }).ToList()
        };
        WriteJournal(journal);
        foreach (var file in journal.Files.Where(f => f.Existed))
            File.Copy(file.Path, Path.Combine(backup, Path.GetFileName(file.Path)), overwrite: true);
        foreach (var asset in manifest.Assets)
        {
            var target = Path.Combine(InstallDirectory, asset.Name);
            var mode = !OperatingSystem.IsWindows() && File.Exists(target) ? File.GetUnixFileMode(target) : (UnixFileMode?)null;
            File.Copy(Path.Combine(staging, asset.Name), target + ".new", overwrite: true);
            if (mode is { } kept && !OperatingSystem.IsWindows())
                File.SetUnixFileMode(target + ".new", kept);
            // The new file takes the old one's name, so the running program keeps reading the file it loaded.
            File.Move(target + ".new", target, overwrite: true);
        }
        journal.Phase = "done";
        WriteJournal(journal);
        File.Delete(JournalPath);
        _ready = null;
        Restart();
    }

    /// <summary>Puts back the files a broken update left: the old ones from the backup, new ones removed.</summary>
    public string Repair()
    {
        if (!HasJournal)
            return Strings.Get("Update_NothingToRepair");
        var journal = JsonSerializer.Deserialize(File.ReadAllText(JournalPath), UpdateJournalContext.Default.UpdateJournal)
            ?? throw new InvalidDataException(Strings.Get("Update_BadJournal"));
        foreach (var file in journal.Files)
        {
            var saved = Path.Combine(journal.UpdaterDirectory, "backup", Path.GetFileName(file.Path));
            if (file.Existed && File.Exists(saved))
            {
                File.Copy(saved, file.Path + ".new", overwrite: true);
                File.Move(file.Path + ".new", file.Path, overwrite: true);
            }
            else if (!file.Existed && File.Exists(file.Path))
                File.Delete(file.Path);
        }
        File.Delete(JournalPath);
        return Strings.Format("Update_Repaired", journal.Files.Count);
    }

    private static void WriteJournal(UpdateJournal journal)
    {
        Directory.CreateDirectory(UpdatesDirectory);
        File.WriteAllText(JournalPath, JsonSerializer.Serialize(journal, UpdateJournalContext.Default.UpdateJournal));
    }

    /// <summary>Starts the program from its folder and ends this one.</summary>
    private void Restart()
    {
        var apphost = Path.Combine(InstallDirectory, OperatingSystem.IsWindows() ? "VelaShell.exe" : "VelaShell");
        Process.Start(File.Exists(apphost)
            ? new ProcessStartInfo(apphost) { UseShellExecute = false }
            : new ProcessStartInfo("dotnet", [Path.Combine(InstallDirectory, "VelaShell.dll")]) { UseShellExecute = false })?.Dispose();
        if (Avalonia.Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop)
            desktop.Shutdown();
    }
}
