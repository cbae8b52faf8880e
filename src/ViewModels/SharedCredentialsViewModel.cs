/*
 * Lists shared credentials for a settings page, each with the number of saved sessions that point
 * at it, filtered by a search text and sorted by name. Every change (a save, a delete, a new
 * search or a change in the session repository) rebuilds the whole row list from both stores
 * through Reload, so the rows never hold edits of their own.
 */
using ReactiveUI;
using VelaShell.Core.Credentials;
using VelaShell.Core.Data;
using VelaShell.Core.Resources;
using VelaShell.Services;

namespace VelaShell.ViewModels;

/// <summary>One row of the Shared credentials page.</summary>
public sealed record SharedCredentialRow(SharedCredential Credential, int UsageCount)
{
    public string Name => Credential.Name;
    public string Username => Credential.Username;
    public bool IsSecretMissing => Credential.IsSecretMissing;
    public string AuthMethodText => Strings.Get(Credential.IsKey ? "Profile_KeyAuth" : "Profile_PasswordAuth");
    public string UsageText => Strings.Format("SetCred_UsageCount", UsageCount);
}

/// <summary>The Shared credentials page: the credential store's list with the saved sessions that use each.</summary>
public sealed class SharedCredentialsViewModel : ReactiveObject
{
    private readonly ISharedCredentialStore _store;
    private readonly ISessionRepository _sessions;

    private readonly IAuditLogService _audit;

    public SharedCredentialsViewModel(ISharedCredentialStore store, ISessionRepository sessions, IAuditLogService audit)
    {
        _audit = audit;
        _store = store;
        _sessions = sessions;
        // Usage counts come from the sessions, so any change to the repository rebuilds the rows.
        sessions.Changed += (_, _) => Reload();
        Reload();
    }

    public string SearchText
    {
        get;
        set
        {
            this.RaiseAndSetIfChanged(ref field, value);
            // Each change of the text refilters the rows at once.
            Reload();
        }
    } = "";

    public bool CanCreate => true;
    public IReadOnlyList<SharedCredentialRow> Rows { get; private set => this.RaiseAndSetIfChanged(ref field, value); } = [];
    public bool IsEmpty => Rows.Count == 0;
    public string? StatusMessage { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    /// <summary>The credential as the store holds it now.</summary>
    public SharedCredential? Find(Guid id) => _store.Find(id);

    /// <summary>Saves a new or edited credential over what the store holds now; a changed one asks before its next use.</summary>
    public void Save(SharedCredential credential)
    {
        // A new credential has no stored copy, so before is null. LastUsedBy is taken from the
        // stored copy, so a save from this page keeps it.
        var before = _store.Find(credential.Id);
        credential.LastUsedBy = before?.LastUsedBy;
        // Confirmation is asked only when the username, password, key path or passphrase differs;
        // a rename alone gives false.
        credential.NeedsConfirmation = before is not null
            && (before.Username, before.Password, before.PrivateKeyPath, before.PrivateKeyPassphrase)
            != (credential.Username, credential.Password, credential.PrivateKeyPath, credential.PrivateKeyPassphrase);
        _store.Save(credential);
        _audit.Record("Credential", "Saved", null, credential.Name);
        StatusMessage = Strings.Format("SetCred_Saved", credential.Name);
        Reload();
    }

    public void Delete(SharedCredentialRow row)
    {
        _store.Delete(row.Credential.Id);
        _audit.Record("Credential", "Deleted", null, $"{row.Name} ({row.UsageCount})");
        StatusMessage = Strings.Format("SetCred_Deleted", row.Name);
        Reload();
    }

    private void Reload()
    {
        // Counts sessions per shared credential id. For example, two sessions on A and one on B
        // give {A: 2, B: 1}, and a credential that no session uses gets 0 from GetValueOrDefault.
        var usage = _sessions.GetAll().Where(s => s.Credential is not null).GroupBy(s => s.Credential!.SharedId).ToDictionary(g => g.Key, g => g.Count());
        // An empty search keeps every credential; otherwise the text must appear, ignoring case,
        // in the name or the username.
        Rows = _store.GetAll()
            .Where(c => SearchText.Length == 0 || c.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase)
                || c.Username.Contains(SearchText, StringComparison.OrdinalIgnoreCase))
            .OrderBy(c => c.Name).Select(c => new SharedCredentialRow(c, usage.GetValueOrDefault(c.Id))).ToList();
        // IsEmpty is computed from Rows, so its change is raised by hand.
        this.RaisePropertyChanged(nameof(IsEmpty));
    }
}
