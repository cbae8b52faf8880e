/*
 * Drives the session import dialog. The dialog owns a list of sources, each scanned into candidate
 * items through ReadCandidatesAsync, which also marks candidates that match a saved session. Every
 * source and item reports back through RaiseSelection, so the dialog's counts and Import button
 * stay current. SkipExisting decides whether conflicting candidates can be checked at all. Import
 * saves the checked, toggleable candidates in one call. A conflict is saved under the Id of the
 * session it matches.
 */
using System.Collections.ObjectModel;
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Data;
using VelaShell.Core.Import;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;

namespace VelaShell.Presentation.ViewModels;

/// <summary>
/// The import dialog: sessions found in the OpenSSH client config, in the program's own JSON or CSV exports
/// and in folders of such files. Candidates that match a saved session (same id, or same host, port and user)
/// are conflicts; with "skip existing" they are left out, without it they replace the saved session.
/// </summary>
public sealed class SessionImportViewModel : ReactiveObject
{
    private readonly ISessionRepository _repository;
    /// <summary>
    /// The prompt is passed to each source's ReadAsync. When it cancels, the scan ends as skipped.
    /// </summary>
    private readonly Func<Task<string?>> _askPassphrase;
    /// <summary>
    /// Skipping is on by default, so conflicts start disabled and unchecked.
    /// </summary>
    private bool _skipExisting = true;
    private string _warningText = "";
    /// <summary>
    /// This is the state of the expand/collapse-all toggle, not of any one source. A source can be
    /// expanded or collapsed on its own.
    /// </summary>
    private bool _expanded = true;

    public SessionImportViewModel(ISessionRepository repository, Func<Task<string?>> askPassphrase, string? sshConfigPath = null)
    {
        _repository = repository;
        _askPassphrase = askPassphrase;
        // With no path given, the OpenSSH source reads ".ssh/config" under the user's profile
        // folder.
        sshConfigPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ssh", "config");
        Sources.Add(new SessionImportSourceViewModel(this, new SessionImportSource(SessionImportSourceKind.OpenSshConfig, Strings.Get("XImport_SourceSshConfig"), sshConfigPath)));
        // The file and folder sources start with no path, so scanning them reports the pick-a-path
        // status instead of reading anything.
        Sources.Add(new SessionImportSourceViewModel(this, new SessionImportSource(SessionImportSourceKind.SessionFile, Strings.Get("XImport_SourceSessionFile"), null)));
        Sources.Add(new SessionImportSourceViewModel(this, new SessionImportSource(SessionImportSourceKind.Folder, Strings.Get("XImport_SourceFolder"), null)));
        SelectAllCommand = ReactiveCommand.Create(() => SetChecked(true));
        SelectNoneCommand = ReactiveCommand.Create(() => SetChecked(false));
        RescanCommand = ReactiveCommand.CreateFromTask(LoadAsync);
        SecondaryActionCommand = ReactiveCommand.Create(() =>
        {
            // Every source is set to the new state, whatever each one was before, and the button
            // text is flipped with it.
            _expanded = !_expanded;
            foreach (var source in Sources)
                source.IsExpanded = _expanded;
            this.RaisePropertyChanged(nameof(SecondaryActionText));
        });
        // Import is enabled only while CheckedCount is above zero. This relies on RaiseSelection
        // raising CheckedCount whenever a check changes.
        ImportCommand = ReactiveCommand.Create(Import, this.WhenAnyValue(x => x.CheckedCount, count => count > 0));
    }

    public string Title => Strings.Get("XImport_Title");
    public string IntroTitle => Strings.Get("XImport_IntroTitle");
    public string IntroText => Strings.Get("XImport_IntroText");
    public ObservableCollection<SessionImportSourceViewModel> Sources { get; } = [];
    public IEnumerable<SessionImportItemViewModel> Candidates => Sources.SelectMany(s => s.Candidates);
    public bool HasCandidates => Candidates.Any();
    /// <summary>
    /// Checked items that are not toggleable are not counted. SetToggleable also unchecks them, so
    /// such items are normally unchecked anyway.
    /// </summary>
    public int CheckedCount => Candidates.Count(c => c.IsChecked && c.IsToggleable);
    public string ImportButtonText => Strings.Format("XImport_ImportButton", CheckedCount);
    public string SecondaryActionText => Strings.Get(_expanded ? "XImport_CollapseAll" : "XImport_ExpandAll");
    public string WarningText { get => _warningText; private set { this.RaiseAndSetIfChanged(ref _warningText, value); this.RaisePropertyChanged(nameof(HasWarning)); } }
    public bool HasWarning => WarningText.Length > 0;

    public bool SkipExisting
    {
        get => _skipExisting;
        set
        {
            this.RaiseAndSetIfChanged(ref _skipExisting, value);
            // Turning skipping off only enables the conflicts, which stay unchecked until ticked.
            // Turning it back on disables and unchecks them.
            foreach (var candidate in Candidates.Where(c => c.IsConflict))
                candidate.SetToggleable(!value);
            RaiseSelection();
        }
    }

    public ReactiveCommand<RxVoid, RxVoid> SelectAllCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> SelectNoneCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> RescanCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> SecondaryActionCommand { get; }
    public ReactiveCommand<RxVoid, SessionImportOutcome?> ImportCommand { get; }

    public async Task LoadAsync()
    {
        // Sources are scanned one after another, each awaited before the next starts.
        foreach (var source in Sources)
            await source.ScanAsync();
    }

    public void AddCustomSource(string path)
    {
        var source = new SessionImportSourceViewModel(this, SessionImportSource.ForPath(path));
        Sources.Add(source);
        // The scan is not awaited. ScanAsync catches the read errors it expects and shows them in
        // the source's status.
        _ = source.ScanAsync();
    }

    internal async Task<IReadOnlyList<SessionImportItemViewModel>> ReadCandidatesAsync(SessionImportSource source)
    {
        // Each read takes its own snapshot of the saved sessions. Two sources can therefore both
        // conflict with the same saved session, though within one read a saved session is matched
        // at most once.
        var saved = _repository.GetAll().ToList();
        var found = await source.ReadAsync(_askPassphrase);
        return found.Select(profile =>
        {
            // A match on Id is tried first, then host, port and user. Host ignores case and user
            // must match exactly, so "Example.org:22 root" conflicts with "example.org:22 root"
            // but not with "example.org:22 Root".
            var existing = saved.FirstOrDefault(s => s.Id == profile.Id)
                ?? saved.FirstOrDefault(s => string.Equals(s.Host, profile.Host, StringComparison.OrdinalIgnoreCase) && s.Port == profile.Port && s.Username == profile.Username);
            // A saved session is replaced by one found session at most.
            if (existing is not null)
                saved.Remove(existing);
            var item = new SessionImportItemViewModel(profile, existing);
            // A conflict can be checked only when existing sessions are not being skipped.
            item.SetToggleable(existing is null || !SkipExisting);
            // Ticking an item refreshes the dialog's count and button text.
            item.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(SessionImportItemViewModel.IsChecked))
                    RaiseSelection();
            };
            return item;
        }).ToList();
    }

    /// <summary>
    /// The warning is shared by all sources, so a later scan can replace or clear an earlier
    /// source's warning.
    /// </summary>
    internal void SetWarning(string text) => WarningText = text;

    internal void RaiseSelection()
    {
        this.RaisePropertyChanged(nameof(HasCandidates));
        this.RaisePropertyChanged(nameof(CheckedCount));
        this.RaisePropertyChanged(nameof(ImportButtonText));
    }

    private void SetChecked(bool value)
    {
        foreach (var candidate in Candidates.Where(c => c.IsToggleable))
            candidate.IsChecked = value;
    }

    private SessionImportOutcome? Import()
    {
        // The list is taken once, so the count reported below matches what was passed to Save.
        var chosen = Candidates.Where(c => c.IsChecked && c.IsToggleable).ToList();
        try
        {
            // Only an IOException is caught. Its message becomes the warning and Import returns
            // null instead of an outcome.
            _repository.Save(chosen.Select(c => c.ToSave()));
        }
        catch (IOException ex)
        {
            WarningText = ex.Message;
            return null;
        }
        // The outcome holds the number saved and the number of conflicts left out because they
        // could not be toggled.
        return new SessionImportOutcome(chosen.Count, Candidates.Count(c => c.IsConflict && !c.IsToggleable));
    }
}

public sealed class SessionImportSourceViewModel : ReactiveObject
{
    private readonly SessionImportViewModel _owner;
    private string _statusText = "";
    private bool _isExpanded = true;

    public SessionImportSourceViewModel(SessionImportViewModel owner, SessionImportSource source)
    {
        _owner = owner;
        Source = source;
        RescanCommand = ReactiveCommand.CreateFromTask(ScanAsync);
    }

    public SessionImportSource Source { get; }
    public string Name => Source.Name;
    public string? DisplayPath => Source.Path;
    public bool ShowPath => true;
    public bool HasActions => true;
    public bool IsPickable => true;
    /// <summary>
    /// Folder sources get the pick-folder tip, and every other kind gets the pick-file tip.
    /// </summary>
    public string ModeLabel => Strings.Get(Source.Kind == SessionImportSourceKind.Folder ? "XImport_PickFolderTip" : "XImport_PickFileTip");
    public ObservableCollection<SessionImportItemViewModel> Candidates { get; } = [];
    public bool HasCandidates => Candidates.Count > 0;
    public string StatusText { get => _statusText; private set => this.RaiseAndSetIfChanged(ref _statusText, value); }
    public bool IsExpanded { get => _isExpanded; set => this.RaiseAndSetIfChanged(ref _isExpanded, value); }
    public ReactiveCommand<RxVoid, RxVoid> RescanCommand { get; }

    public async Task ScanAsync()
    {
        // Old candidates are removed first, so a rescan or a failed read never leaves stale items
        // behind.
        Candidates.Clear();
        try
        {
            if (Source.Path is null)
                StatusText = Strings.Get("XImport_StatusPick");
            else if (!File.Exists(Source.Path) && !Directory.Exists(Source.Path))
                StatusText = Strings.Get("XImport_StatusMissing");
            else
            {
                foreach (var candidate in await _owner.ReadCandidatesAsync(Source))
                    Candidates.Add(candidate);
                StatusText = Strings.Format("XImport_StatusFound", Candidates.Count);
            }
        }
        catch (Exception ex) when (ex is IOException or InvalidDataException or System.Text.Json.JsonException or UnauthorizedAccessException or OperationCanceledException)
        {
            StatusText = ex is OperationCanceledException ? Strings.Get("XImport_StatusSkipped") : ex.Message;
            _owner.SetWarning(ex is OperationCanceledException ? "" : $"{Name}: {ex.Message}");
        }
        // These are raised on every path, so the dialog's counts follow the cleared or refilled
        // list.
        this.RaisePropertyChanged(nameof(HasCandidates));
        _owner.RaiseSelection();
    }
}

public sealed class SessionImportItemViewModel : ReactiveObject
{
    private readonly SessionProfile _profile;
    private readonly SessionProfile? _existing;
    private bool _isChecked;
    private bool _isToggleable = true;

    public SessionImportItemViewModel(SessionProfile profile, SessionProfile? existing)
    {
        _profile = profile;
        _existing = existing;
        // New sessions start checked, and conflicts start unchecked.
        _isChecked = existing is null;
    }

    public bool IsConflict => _existing is not null;
    public string Title => _profile.DisplayName;
    public string KindLabel => _profile.AuthMethod.ToString();
    public string Summary => _profile.Target;
    public string? StatusLabel => IsConflict ? Strings.Get("XImport_Exists") : null;
    public string? ConflictReason => IsConflict ? Strings.Format("XImport_ConflictReason", _existing!.DisplayName) : null;
    public bool IsChecked { get => _isChecked; set => this.RaiseAndSetIfChanged(ref _isChecked, value); }
    public bool IsToggleable { get => _isToggleable; private set => this.RaiseAndSetIfChanged(ref _isToggleable, value); }

    /// <summary>
    /// Disabling an item also unchecks it, so a skipped conflict cannot stay counted or be
    /// imported.
    /// </summary>
    internal void SetToggleable(bool value)
    {
        IsToggleable = value;
        if (!value)
            IsChecked = false;
    }

    /// <summary>The session to save: a conflict replaces the saved session it matches, under that session's id.</summary>
    internal SessionProfile ToSave()
    {
        // The Id is changed on the value returned by Clone, leaving _profile's Id as it was found.
        // The saved result then takes the place of the matched session.
        var session = _profile.Clone();
        if (_existing is not null)
            session.Id = _existing.Id;
        return session;
    }
}
