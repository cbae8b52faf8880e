/*
 * Builds the session export dialog. The user picks JSON or CSV and may include secrets behind a
 * passphrase typed twice; ExportAsync then asks for a path through the supplied callback, encodes
 * the sessions with SessionFileCodec and writes the file. The derived properties hold no state and
 * are computed on each read, so every setter that can change validity calls RaiseAll to announce
 * them again. Choosing CSV clears IncludeSecrets, so a passphrase only reaches the codec for JSON.
 * An IO or access failure lands in ErrorMessage; a good write clears it and raises Exported.
 */
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Import;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;

namespace VelaShell.ViewModels;

/// <summary>The export dialog: the chosen sessions as JSON (secrets optionally encrypted with a passphrase) or CSV.</summary>
public sealed class SessionExportViewModel : ReactiveObject
{
    /// <summary>
    /// PassphraseError rejects passphrases shorter than this; with 8, a 7-character passphrase
    /// shows the too-short message and blocks CanExport.
    /// </summary>
    public const int MinPassphraseLength = 8;
    private readonly IReadOnlyList<SessionProfile> _sessions;
    private readonly Func<SessionFileFormat, Task<string?>> _pickPath;
    private SessionFileFormat _format = SessionFileFormat.Json;
    private bool _includeSecrets;
    private string? _passphrase;
    private string? _passphraseConfirm;
    private bool _showPassphrase;
    private string? _errorMessage;
    private bool _isBusy;

    /// <param name="pickPath">Asks the user where to write the file; null when cancelled.</param>
    public SessionExportViewModel(IReadOnlyList<SessionProfile> sessions, Func<SessionFileFormat, Task<string?>> pickPath)
    {
        _sessions = sessions;
        _pickPath = pickPath;
        // IncludeSecrets is cleared before RaiseAll, so switching to CSV also hides the passphrase
        // fields and drops their checks from CanExport.
        SelectFormatCommand = ReactiveCommand.Create<SessionFileFormat>(format =>
        {
            _format = format;
            if (format == SessionFileFormat.Csv)
                IncludeSecrets = false;
            // The format field changes without a property change of its own, so RaiseAll is what
            // tells the bindings that IsJsonFormat, FormatHint and the others moved.
            RaiseAll();
        });
    }

    /// <summary>Raised with the written path after a good export.</summary>
    public event Action<string>? Exported;

    public string Title => Strings.Get("SessExport_Title");
    public string SummaryText => Strings.Format("SessExport_Summary", _sessions.Count);
    public string SummaryDetail => string.Join(", ", _sessions.Select(s => s.DisplayName));
    public bool HasSummaryDetail => _sessions.Count > 0;
    public bool IsJsonFormat => _format == SessionFileFormat.Json;
    public bool IsCsvFormat => _format == SessionFileFormat.Csv;
    public ReactiveCommand<SessionFileFormat, RxVoid> SelectFormatCommand { get; }
    public string FormatHint => Strings.Get(IsJsonFormat ? "SessExport_JsonHint" : "SessExport_CsvHint");
    public bool CanIncludeSecrets => IsJsonFormat;
    public string IncludeSecretsHint => Strings.Get("SessExport_IncludeSecretsHint");
    public bool ShowPassphraseFields => IncludeSecrets && IsJsonFormat;
    /// <summary>
    /// These three setters call RaiseAll after storing the value so that ShowPassphraseFields,
    /// PassphraseError and CanExport refresh with them.
    /// </summary>
    public bool IncludeSecrets { get => _includeSecrets; set { this.RaiseAndSetIfChanged(ref _includeSecrets, value); RaiseAll(); } }
    public string? Passphrase { get => _passphrase; set { this.RaiseAndSetIfChanged(ref _passphrase, value); RaiseAll(); } }
    public string? PassphraseConfirm { get => _passphraseConfirm; set { this.RaiseAndSetIfChanged(ref _passphraseConfirm, value); RaiseAll(); } }
    public bool ShowPassphrase { get => _showPassphrase; set => this.RaiseAndSetIfChanged(ref _showPassphrase, value); }
    public string? ErrorMessage { get => _errorMessage; private set => this.RaiseAndSetIfChanged(ref _errorMessage, value); }

    /// <summary>
    /// An empty passphrase shows no message yet. Length is checked before the match, and a mismatch
    /// shows only once the confirmation has text; for example, 'abcdefgh' with 'abc' shows the
    /// mismatch.
    /// </summary>
    public string? PassphraseError =>
        !ShowPassphraseFields || string.IsNullOrEmpty(Passphrase) ? null
        : Passphrase.Length < MinPassphraseLength ? Strings.Format("SessExport_PassphraseTooShort", MinPassphraseLength)
        : !string.IsNullOrEmpty(PassphraseConfirm) && PassphraseConfirm != Passphrase ? Strings.Get("SessExport_PassphraseMismatch")
        : null;

    /// <summary>
    /// This is stricter than PassphraseError: an empty passphrase or empty confirmation shows no
    /// error but still blocks export, because the confirmation must equal the passphrase exactly.
    /// </summary>
    public bool CanExport => !_isBusy && _sessions.Count > 0 &&
        (!ShowPassphraseFields || (PassphraseError is null && !string.IsNullOrEmpty(Passphrase) && PassphraseConfirm == Passphrase));

    public async Task ExportAsync()
    {
        if (!CanExport)
            return;
        // Marking busy and raising first makes CanExport false for the whole await, so a second
        // call during the picker or the write returns at the guard.
        _isBusy = true;
        RaiseAll();
        try
        {
            // A cancelled picker yields null and returns early; finally still clears busy.
            if (await _pickPath(_format) is not { } path)
                return;
            // The passphrase is passed only while the JSON secret fields show; otherwise the codec
            // gets null.
            await File.WriteAllTextAsync(path, SessionFileCodec.Write(_format, _sessions, ShowPassphraseFields ? Passphrase : null));
            ErrorMessage = null;
            Exported?.Invoke(path);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Only IO and access errors are shown; other exceptions reach the caller after finally
            // has reset busy.
            ErrorMessage = ex.Message;
        }
        finally
        {
            _isBusy = false;
            RaiseAll();
        }
    }

    private void RaiseAll()
    {
        // Every name listed here is a computed property, and this is how its bindings learn of a
        // change; a new derived property has to be added to this list.
        foreach (var name in new[] { nameof(IsJsonFormat), nameof(IsCsvFormat), nameof(FormatHint), nameof(CanIncludeSecrets), nameof(ShowPassphraseFields), nameof(PassphraseError), nameof(CanExport) })
            this.RaisePropertyChanged(name);
    }
}
