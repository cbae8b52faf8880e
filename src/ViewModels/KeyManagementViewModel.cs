/*
 * Backs the key management page on top of the key service. Every change (generate, import, delete)
 * goes through the service, writes an audit entry, reloads the cached list and sets a status
 * message. FilteredKeys and KeyNames are computed from that cache each time they are read.
 */
using ReactiveUI;
using ReactiveUI.Primitives;
using Renci.SshNet.Common;
using VelaShell.Core.Resources;
using VelaShell.Core.Services;
using VelaShell.Core.Ssh;
using VelaShell.Services;

namespace VelaShell.ViewModels;

/// <summary>The Key management page: the key pairs of the key folder, their search, generation, import and deletion.</summary>
public sealed class KeyManagementViewModel : ReactiveObject
{
    private readonly SshKeyService _keys;
    private readonly IAuditLogService _audit;
    /// <summary>
    /// Cached copy of the service's keys, replaced only by Reload.
    /// </summary>
    private IReadOnlyList<SshKeyInfo> _all = [];

    public KeyManagementViewModel(SshKeyService keys, IAuditLogService audit)
    {
        _keys = keys;
        _audit = audit;
        GenerateKeyCommand = ReactiveCommand.Create(() =>
        {
            // Uses the clamped index from 0 to 4; Reload runs before the message so the list
            // already holds the new key.
            var key = _keys.Generate(SelectedAlgorithmIndex);
            audit.Record("Key", "Generated", null, $"{key.Name} {key.KeyType} {key.Fingerprint}");
            Reload();
            StatusMessage = Strings.Format("SetKeys_Generated", key.Name, key.Fingerprint);
        });
        Reload();
    }

    public string SearchText
    {
        get;
        set
        {
            this.RaiseAndSetIfChanged(ref field, value);
            // FilteredKeys is computed, so it is raised whenever the search text changes.
            this.RaisePropertyChanged(nameof(FilteredKeys));
        }
    } = "";

    /// <summary>0 Ed25519, 1 ECDSA-256, 2 ECDSA-384, 3 ECDSA-521, 4 RSA-4096.</summary>
    public int SelectedAlgorithmIndex { get; set => this.RaiseAndSetIfChanged(ref field, Math.Clamp(value, 0, 4)); }
    public ReactiveCommand<RxVoid, RxVoid> GenerateKeyCommand { get; }
    public string? StatusMessage { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// An empty search shows every key; otherwise a key matches when its name, key type or
    /// fingerprint contains the search text, ignoring case.
    /// </summary>
    public IReadOnlyList<SshKeyInfo> FilteredKeys => _all.Where(k => SearchText.Length == 0
        || new[] { k.Name, k.KeyType, k.Fingerprint }.Any(v => v.Contains(SearchText, StringComparison.OrdinalIgnoreCase))).ToList();

    public IReadOnlyList<string> KeyNames => _all.Select(k => k.Name).ToList();

    /// <summary>Imports a private key file; false with the reason in StatusMessage when it can't, NeedsPassphrase when it is protected.</summary>
    public bool Import(string path, string? passphrase, out bool needsPassphrase)
    {
        needsPassphrase = false;
        try
        {
            var key = _keys.Import(path, passphrase);
            _audit.Record("Key", "Imported", null, $"{key.Name} {key.KeyType} {key.Fingerprint}");
            Reload();
            StatusMessage = Strings.Format("SetKeys_Imported", key.Name, key.Fingerprint);
            return true;
        }
        catch (SshPassPhraseNullOrEmptyException)
        {
            // A protected key without a passphrase sets the flag and leaves StatusMessage
            // unchanged, so the caller can ask for one and call again.
            needsPassphrase = true;
        }
        catch (Exception ex) when (ex is SshException or IOException or ArgumentException or InvalidOperationException or FormatException or NotSupportedException or UnauthorizedAccessException)
        {
            // Only the listed exception types are reported in the status message; others
            // propagate.
            StatusMessage = Strings.Format("SetKeys_ImportFailed", Path.GetFileName(path), ex.Message);
        }
        return false;
    }

    public void Delete(SshKeyInfo key)
    {
        _keys.Delete(key);
        _audit.Record("Key", "Deleted", null, $"{key.Name} {key.Fingerprint}");
        Reload();
        StatusMessage = Strings.Format("SetKeys_Deleted", key.Name);
    }

    private void Reload()
    {
        // Re-reads the keys from the service and raises both computed lists.
        _all = _keys.GetAll();
        this.RaisePropertyChanged(nameof(FilteredKeys));
        this.RaisePropertyChanged(nameof(KeyNames));
    }
}
