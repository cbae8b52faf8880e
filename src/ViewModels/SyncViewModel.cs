/*
 * Syncs app settings, saved sessions and quick commands through a private gist. Each chosen scope
 * is serialized to JSON, encrypted with the passphrase into a "<scope>.enc" file, and written
 * together with a plain manifest of the device, the time and per-scope digests. Pulls and restores
 * first decrypt every wanted scope, then merge or replace the local stores. The configuration
 * lives in sync.json and the token and passphrase in sync-secrets.json in the given directory.
 * Every command runs through RunAsync, which holds IsBusy and turns the expected failures into
 * LastError.
 */
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Commands;
using VelaShell.Core.Data;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Core.Sync;
using VelaShell.Presentation.ViewModels;
using VelaShell.Services;

namespace VelaShell.ViewModels;

/// <summary>
/// Settings sync through a private gist: the chosen scopes (app settings, sessions, quick commands), each sealed with the
/// passphrase, pushed and pulled; the gist's revisions listed and restorable. Token and passphrase stay on this machine.
/// </summary>
public sealed class SyncViewModel : ReactiveObject
{
    /// <summary>
    /// Plain JSON stored beside the encrypted scopes; pulls read its digests to skip scopes that
    /// are unchanged, and the history reads its device.
    /// </summary>
    private const string ManifestFile = "velashell-sync.json";
    private static readonly JsonSerializerOptions Json = new() { WriteIndented = true };
    /// <summary>
    /// Scope names are also the gist file stems ("settings.enc" and so on). Open returns its
    /// results in the order of the scopes it is given, and Apply relies on that order.
    /// </summary>
    private static readonly string[] Scopes = ["settings", "sessions", "snippets"];

    /// <summary>
    /// Persisted as sync.json on every change. Digests maps a scope to the SHA-256 hex of the plain
    /// JSON last pushed, or the digest the manifest gave at the last pull.
    /// </summary>
    private sealed class Config
    {
        public bool Enabled { get; set; }
        public bool AutoSync { get; set; }
        public string GistId { get; set; } = "";
        public string DeviceName { get; set; } = Environment.MachineName;
        public bool ScopeAppSettings { get; set; } = true;
        public bool ScopeProfiles { get; set; } = true;
        public bool ScopeSnippets { get; set; } = true;
        public DateTime? LastSyncUtc { get; set; }
        public Dictionary<string, string> Digests { get; set; } = [];
    }

    /// <summary>
    /// Persisted apart from Config, in sync-secrets.json, with owner-only read and write outside
    /// Windows.
    /// </summary>
    private sealed record Secrets(string Token, string Passphrase);
    private sealed record Manifest(string Device, DateTime TimeUtc, Dictionary<string, string> Digests);

    private readonly AppSettings _settings;
    private readonly ISessionRepository _sessions;
    private readonly QuickCommandStore _snippets;
    private readonly StatusBarViewModel? _statusBar;
    private readonly string _directory;
    private readonly Config _config;
    private Secrets _secrets;

    public SyncViewModel(ISettingsService settings, ISessionRepository sessions, QuickCommandStore snippets, StatusBarViewModel? statusBar, string directory)
    {
        (_settings, _sessions, _snippets, _statusBar, _directory) = (settings.Settings, sessions, snippets, statusBar, directory);
        // When nothing can be read, defaults apply: sync off, every scope chosen, the machine name
        // as the device.
        _config = Read<Config>("sync.json") ?? new Config();
        _secrets = Read<Secrets>("sync-secrets.json") ?? new Secrets("", "");
        SaveCommand = ReactiveCommand.CreateFromTask(() => RunAsync(SaveAsync));
        // Pulls the scopes that changed elsewhere before pushing, so the push does not overwrite
        // another device's newer state without applying it first.
        SyncNowCommand = ReactiveCommand.CreateFromTask(() => RunAsync(async () => { await PullAsync(onlyChanged: true); await PushAsync(); }));
        PushCommand = ReactiveCommand.CreateFromTask(() => RunAsync(PushAsync));
        PullCommand = ReactiveCommand.CreateFromTask(() => RunAsync(() => PullAsync(onlyChanged: false)));
        RefreshHistoryCommand = ReactiveCommand.CreateFromTask(() => RunAsync(LoadRevisionsAsync));
        RestoreRevisionCommand = ReactiveCommand.CreateFromTask<GistRevision>(revision => RunAsync(() => RestoreAsync(revision)));
    }

    public bool Enabled { get => _config.Enabled; set { _config.Enabled = value; Changed(); } }
    public bool AutoSync { get => _config.AutoSync; set { _config.AutoSync = value; Changed(); } }
    /// <summary>
    /// Trimmed, and null becomes empty; an empty id makes the next push create a gist.
    /// </summary>
    public string GistId { get => _config.GistId; set { _config.GistId = value?.Trim() ?? ""; Changed(); } }
    public string DeviceName { get => _config.DeviceName; set { _config.DeviceName = value ?? ""; Changed(); } }

    /// <summary>A new token to keep; empty keeps the saved one, which is never shown again.</summary>
    public string Token { get; set => this.RaiseAndSetIfChanged(ref field, value ?? ""); } = "";
    /// <summary>
    /// Alias of Token for binding; HasSavedToken below mirrors TokenSaved in the same way.
    /// </summary>
    public string TokenInput { get => Token; set => Token = value; }
    public bool TokenSaved => _secrets.Token.Length > 0;
    public bool HasSavedToken => TokenSaved;

    /// <summary>A new passphrase to keep; empty keeps the saved one.</summary>
    public string Passphrase { get; set => this.RaiseAndSetIfChanged(ref field, value ?? ""); } = "";
    public string PassphraseInput { get => Passphrase; set => Passphrase = value; }
    public bool PassphraseSaved => _secrets.Passphrase.Length > 0;
    public bool HasSavedPassphrase => PassphraseSaved;

    public bool ScopeAppSettings { get => _config.ScopeAppSettings; set { _config.ScopeAppSettings = value; Changed(); } }
    public bool ScopeProfiles { get => _config.ScopeProfiles; set { _config.ScopeProfiles = value; Changed(); } }
    public bool ScopeSnippets { get => _config.ScopeSnippets; set { _config.ScopeSnippets = value; Changed(); } }
    /// <summary>
    /// Aliases of the Scope properties; Changed raises both names.
    /// </summary>
    public bool SyncAppSettings { get => ScopeAppSettings; set => ScopeAppSettings = value; }
    public bool SyncProfiles { get => ScopeProfiles; set => ScopeProfiles = value; }
    public bool SyncSnippets { get => ScopeSnippets; set => ScopeSnippets = value; }

    public string? Status { get; private set => this.RaiseAndSetIfChanged(ref field, value); }
    public string? LastError { get; private set => this.RaiseAndSetIfChanged(ref field, value); }
    /// <summary>
    /// Stored in UTC and shown in local time.
    /// </summary>
    public string? LastSyncText => _config.LastSyncUtc is { } last ? Strings.Format("Sync_LastSync", last.ToLocalTime()) : null;
    public bool IsBusy { get; private set => this.RaiseAndSetIfChanged(ref field, value); }

    public ObservableCollection<GistRevision> Revisions { get; } = [];
    public bool HasRevisions => Revisions.Count > 0;

    public ReactiveCommand<RxVoid, RxVoid> SaveCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> SaveConfigCommand => SaveCommand;
    public ReactiveCommand<RxVoid, RxVoid> SyncNowCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> PushCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> PullCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> RefreshHistoryCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> LoadRevisionsCommand => RefreshHistoryCommand;
    public ReactiveCommand<GistRevision, RxVoid> RestoreRevisionCommand { get; }

    /// <summary>The page shown again: with auto sync on, pull what changed and push.</summary>
    public void OnPageShown()
    {
        if (Enabled && AutoSync && GistId.Length > 0 && !IsBusy)
            SyncNowCommand.Execute().Subscribe();
    }

    /// <summary>Keeps the configuration and the typed secrets; with no gist yet, creates it.</summary>
    private async Task SaveAsync()
    {
        // An empty input keeps the kept value. For example, an empty token with passphrase "x"
        // keeps the old token and replaces the passphrase.
        _secrets = new Secrets(Token.Length > 0 ? Token : _secrets.Token, Passphrase.Length > 0 ? Passphrase : _secrets.Passphrase);
        Write("sync-secrets.json", _secrets, secret: true);
        (Token, Passphrase) = ("", "");
        foreach (var name in new[] { nameof(TokenSaved), nameof(HasSavedToken), nameof(PassphraseSaved), nameof(HasSavedPassphrase) })
            this.RaisePropertyChanged(name);
        if (GistId.Length == 0 && _secrets.Token.Length > 0)
            await PushAsync();
        Changed();
        Status = Strings.Get("Sync_Saved");
    }

    private GistClient Client() =>
        _secrets.Token.Length == 0 ? throw new InvalidOperationException(Strings.Get("Sync_NoToken")) : new GistClient(_settings.GistApiBaseUrl, _secrets.Token);

    /// <summary>
    /// Throws instead of returning an empty passphrase, so nothing is ever encrypted or decrypted
    /// with an empty one.
    /// </summary>
    private string Key => _secrets.Passphrase.Length > 0 ? _secrets.Passphrase : throw new InvalidOperationException(Strings.Get("Sync_NoPassphrase"));

    /// <summary>The chosen scopes, sealed, and a manifest of who wrote them and their digests.</summary>
    private async Task PushAsync()
    {
        if (GistId.Length > 0)
        {
            var held = await Client().ReadAsync(GistId);
            // Decrypts what the gist already holds and discards the result. A passphrase that
            // cannot open those files makes Open throw, so the push stops before anything is
            // written.
            Open(held, Scopes.Where(s => held.ContainsKey(s + ".enc")));
        }
        var plain = new Dictionary<string, string>();
        if (ScopeAppSettings)
            plain["settings"] = JsonSerializer.Serialize(_settings, Json);
        if (ScopeProfiles)
            plain["sessions"] = JsonSerializer.Serialize(_sessions.GetAll(), Json);
        if (ScopeSnippets)
            plain["snippets"] = JsonSerializer.Serialize(_snippets.Load(), Json);
        // Digests are taken over the plain JSON, so the same content gives the same digest on
        // every device.
        var digests = plain.ToDictionary(p => p.Key, p => Digest(p.Value));
        // Only the chosen scopes are encrypted and sent; plain.Count counts them for the status.
        var files = plain.ToDictionary(p => p.Key + ".enc", p => PassphraseCrypto.Encrypt(p.Value, Key));
        files[ManifestFile] = JsonSerializer.Serialize(new Manifest(DeviceName, DateTime.UtcNow, digests), Json);
        // Assigning through GistId persists the id through Changed, which covers the gist created
        // on the first push.
        GistId = await Client().WriteAsync(GistId, files);
        // Records these digests, so the next pull with onlyChanged skips the scopes just pushed
        // unless another device changes them.
        Synced(digests);
        Status = Strings.Format("Sync_Pushed", plain.Count);
    }

    /// <summary>Pulls the chosen scopes (only those changed since the last sync when asked); nothing changes unless every one decrypts.</summary>
    private async Task PullAsync(bool onlyChanged)
    {
        if (GistId.Length == 0)
            throw new InvalidOperationException(Strings.Get("Sync_NoGist"));
        var files = await Client().ReadAsync(GistId);
        // A gist without a manifest still pulls, but then every chosen scope counts as changed.
        var manifest = files.TryGetValue(ManifestFile, out var text) ? JsonSerializer.Deserialize<Manifest>(text) : null;
        var wanted = Scopes.Where(Chosen).Where(s => files.ContainsKey(s + ".enc"))
            .Where(s => !onlyChanged || manifest is null || manifest.Digests.GetValueOrDefault(s) != _config.Digests.GetValueOrDefault(s)).ToList();
        var applied = Apply(files, wanted);
        if (manifest is not null)
            Synced(manifest.Digests);
        Status = Strings.Format("Sync_Pulled", applied);
    }

    /// <summary>
    /// Any name other than settings or sessions maps to the snippets scope.
    /// </summary>
    private bool Chosen(string scope) => scope switch { "settings" => ScopeAppSettings, "sessions" => ScopeProfiles, _ => ScopeSnippets };

    /// <summary>Decrypts every scope first, then merges them into the local stores.</summary>
    private int Apply(IReadOnlyDictionary<string, string> files, IReadOnlyList<string> scopes)
    {
        // Everything is decrypted before any store is touched, so a wrong passphrase leaves every
        // local store as it was. plain[i] belongs to scopes[i].
        var plain = Open(files, scopes);
        for (var i = 0; i < scopes.Count; i++)
        {
            switch (scopes[i])
            {
                case "settings":
                    // Copied into the live settings object rather than replacing it.
                    CopySettings(JsonSerializer.Deserialize<AppSettings>(plain[i])!);
                    break;
                case "sessions":
                    // The remote session list replaces the local one whole.
                    _sessions.Save(JsonSerializer.Deserialize<List<SessionProfile>>(plain[i]) ?? []);
                    break;
                default:
                    var remote = JsonSerializer.Deserialize<QuickCommandLibrary>(plain[i]) ?? new();
                    var local = _snippets.Load();
                    // Merges by id, with remote entries winning. For example, local commands {1,
                    // 2} and remote {2, 3} give {1, remote 2, 3}. Overrides are matched the same
                    // way, by Backup.Id.
                    _snippets.Save(new QuickCommandLibrary
                    {
                        Commands = [.. local.Commands.Where(c => remote.Commands.All(r => r.Id != c.Id)), .. remote.Commands],
                        BuiltInOverrides = [.. local.BuiltInOverrides.Where(o => remote.BuiltInOverrides.All(r => r.Backup.Id != o.Backup.Id)), .. remote.BuiltInOverrides]
                    });
                    break;
            }
        }
        // The number of scopes applied, shown in the pull status.
        return scopes.Count;
    }

    /// <summary>The scopes decrypted with the saved passphrase; refused when it does not open them.</summary>
    private string[] Open(IReadOnlyDictionary<string, string> files, IEnumerable<string> scopes)
    {
        try
        {
            // ToArray runs every decryption inside the try; a lazy Select would throw only later,
            // outside it.
            return scopes.Select(s => PassphraseCrypto.Decrypt(files[s + ".enc"], Key)).ToArray();
        }
        catch (CryptographicException)
        {
            // Mapped to InvalidOperationException so RunAsync shows it as LastError.
            throw new InvalidOperationException(Strings.Get("Sync_WrongPassphrase"));
        }
    }

    /// <summary>Every setting of the pulled copy into the live settings, so the program follows at once.</summary>
    private void CopySettings(AppSettings pulled)
    {
        // A shallow copy of every public property that can be read and written and takes no index;
        // nested objects are copied by reference.
        static void Copy(object from, object to)
        {
            foreach (var property in to.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
                property.SetValue(to, property.GetValue(from));
        }
        // Keeps the live TerminalBehavior instance: the shallow copy would put the pulled instance
        // in its place. The kept instance is filled from the pulled one and set back, so code that
        // holds it sees the new values.
        var behavior = _settings.TerminalBehavior;
        Copy(pulled, _settings);
        Copy(pulled.TerminalBehavior, behavior);
        _settings.TerminalBehavior = behavior;
    }

    private async Task LoadRevisionsAsync()
    {
        if (GistId.Length == 0)
            throw new InvalidOperationException(Strings.Get("Sync_NoGist"));
        var client = Client();
        var revisions = new List<GistRevision>();
        // Takes at most the first 30 commits the client returns, and reads each revision's files
        // to learn which device wrote it from its manifest.
        foreach (var (version, committed, additions, deletions) in (await client.CommitsAsync(GistId)).Take(30))
        {
            var files = await client.ReadAsync(GistId, version);
            var device = files.TryGetValue(ManifestFile, out var text) ? JsonSerializer.Deserialize<Manifest>(text)?.Device : null;
            revisions.Add(new GistRevision(version, committed, additions, deletions, device));
        }
        // The list is replaced only after every read succeeds, so a failure keeps the previous
        // list.
        Revisions.Clear();
        foreach (var revision in revisions)
            Revisions.Add(revision);
        this.RaisePropertyChanged(nameof(HasRevisions));
        Status = Strings.Format("Sync_Revisions", revisions.Count);
    }

    /// <summary>Backs up the current configuration, then applies every scope of the revision.</summary>
    private async Task RestoreAsync(GistRevision revision)
    {
        var files = await Client().ReadAsync(GistId, revision.Version);
        // A fresh folder named after the local time down to milliseconds, so two restores do not
        // share one.
        var backup = Path.Combine(_directory, "backups", DateTime.Now.ToString("yyyyMMdd-HHmmss-fff"));
        Directory.CreateDirectory(backup);
        // Only the stored files that exist are copied; a missing one is skipped.
        foreach (var name in new[] { "settings.json", "sessions.json", "quick-commands.json" }.Where(n => File.Exists(Path.Combine(_directory, n))))
            File.Copy(Path.Combine(_directory, name), Path.Combine(backup, name));
        // Applies every scope the revision holds, whether chosen or not. Digests are not recorded,
        // so the next sync still compares against the last push or pull.
        Apply(files, Scopes.Where(s => files.ContainsKey(s + ".enc")).ToList());
        // Shows the first seven characters of the version, or the whole version when it is
        // shorter.
        Status = Strings.Format("Sync_Restored", revision.Version[..Math.Min(7, revision.Version.Length)], backup);
    }

    /// <summary>Runs a sync job as a background activity; its failure becomes LastError.</summary>
    private async Task RunAsync(Func<Task> job)
    {
        IsBusy = true;
        LastError = null;
        // Disposing at the end of the method ends the background activity. With no status bar,
        // nothing is tracked.
        using var tracked = _statusBar?.Track(new BackgroundActivityItem(Strings.Get("SetSync_Title")));
        try
        {
            await job();
        }
        catch (Exception ex) when (ex is HttpRequestException or InvalidOperationException or IOException or JsonException or TaskCanceledException or UriFormatException)
        {
            LastError = ex.Message;
            Status = Strings.Get("Sync_Failed");
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void Synced(Dictionary<string, string> digests)
    {
        // Merges into the recorded digests, so scopes missing from this set keep their previous
        // values.
        foreach (var (scope, digest) in digests)
            _config.Digests[scope] = digest;
        _config.LastSyncUtc = DateTime.UtcNow;
        Changed();
    }

    /// <summary>
    /// Uppercase hex of the SHA-256 of the UTF-8 text, 64 characters long.
    /// </summary>
    private static string Digest(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));

    private void Changed()
    {
        // Every configuration change rewrites sync.json at once, then raises all the properties
        // backed by it, aliases included.
        Write("sync.json", _config, secret: false);
        foreach (var name in new[] { nameof(Enabled), nameof(AutoSync), nameof(GistId), nameof(DeviceName), nameof(ScopeAppSettings), nameof(ScopeProfiles),
                     nameof(ScopeSnippets), nameof(SyncAppSettings), nameof(SyncProfiles), nameof(SyncSnippets), nameof(LastSyncText) })
            this.RaisePropertyChanged(name);
    }

    private T? Read<T>(string name) where T : class => JsonFile.Read<T>(Path.Combine(_directory, name), nameof(SyncViewModel));

    private void Write<T>(string name, T value, bool secret)
    {
        Directory.CreateDirectory(_directory);
        var path = Path.Combine(_directory, name);
        // The file is written in full with default permissions first; the owner-only mode below
        // then applies only to the secrets file, and only on Unix-like systems.
        File.WriteAllText(path, JsonSerializer.Serialize(value, Json));
        if (secret && !OperatingSystem.IsWindows())
            File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite);
    }
}
