/*
 * View models for quick commands, the stored shell snippets a user sends to terminals.
 * QuickCommandGroupViewModel.From turns one QuickCommandStore load into display groups, with the
 * built-in commands first. The runner panel and the settings editor each rebuild those groups
 * whenever the store raises Changed. The runner sends a command's text to the checked terminals,
 * or to the active one. The editor writes new or changed commands back through Load, change, Save.
 * Built-in commands are never edited in place: a replacement is stored beside a copy of the
 * original, and removing that pair restores the built-in.
 */
using System.Collections.ObjectModel;
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Commands;
using VelaShell.Core.Resources;
using VelaShell.Docking;
using VelaShell.ViewModels;

namespace VelaShell.Presentation.ViewModels;

/// <summary>One quick command as the panel and the editor show it.</summary>
public sealed class QuickCommandViewModel(QuickCommand command, bool isBuiltIn, bool isOverridden) : ReactiveObject
{
    public QuickCommand Command { get; } = command;
    public string Name => Command.Name;
    /// <summary>
    /// Built-in commands always show under the built-in category, whatever their own Category
    /// holds, so an override saved with an empty Category still lands in that group.
    /// </summary>
    public string Category => isBuiltIn ? QuickCommandStore.BuiltInCategory : Command.Category;
    public string Description => Command.Description;
    public string CommandText => Command.CommandText;
    public bool IsDefault => isBuiltIn;
    public string Preview => CommandText.Length == 1 && char.IsControl(CommandText[0]) ? "^" + (char)(CommandText[0] + 64) : CommandText.Split('\n')[0];
    /// <summary>
    /// Trailing newlines are trimmed first, so "ls\n" counts as one line and "ls\npwd\n" as more
    /// than one.
    /// </summary>
    public bool HasMoreLines => CommandText.TrimEnd('\n').Contains('\n');
    /// <summary>
    /// The count is the lines after the first: "a\nb\nc\n" trims to "a\nb\nc", which splits into 3
    /// parts, so 2 more lines.
    /// </summary>
    public string MoreLinesText => Strings.Format("QuickCmd_MoreLines", CommandText.TrimEnd('\n').Split('\n').Length - 1);

    /// <summary>For a built-in command, whether the user's version replaces it; null for the user's own commands.</summary>
    public bool? IsBuiltInOverride { get; set => this.RaiseAndSetIfChanged(ref field, value); } = isBuiltIn ? isOverridden : null;
}

/// <summary>A group of quick commands: the built-in one or one of the user's categories.</summary>
public sealed class QuickCommandGroupViewModel(string name, bool isDefault, IReadOnlyList<QuickCommandViewModel> commands) : ReactiveObject
{
    public string Name { get; } = name;
    public bool IsDefault { get; } = isDefault;
    public string Description => string.Join(", ", Commands.Select(c => c.Name));
    public IReadOnlyList<QuickCommandViewModel> Commands { get; } = commands;
    /// <summary>
    /// Groups start expanded. Groups that FilteredGroups builds are new objects, so they also start
    /// expanded.
    /// </summary>
    public bool IsExpanded { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;

    /// <summary>The built-in group first, then the user's categories by name.</summary>
    public static List<QuickCommandGroupViewModel> From(QuickCommandStore store)
    {
        var library = store.Load();
        // An override keeps the built-in's Id in both its backup and its replacement, so this set
        // of backup ids marks which built-ins are overridden.
        var overridden = library.BuiltInOverrides.Select(o => o.Backup.Id).ToHashSet();
        // The built-in group is always first, even when it is empty. The user's groups follow, one
        // per distinct Category, sorted by the default string order of the key.
        return
        [
            new(QuickCommandStore.BuiltInCategory, true, store.CurrentBuiltIns(library).Select(c => new QuickCommandViewModel(c, true, overridden.Contains(c.Id))).ToList()),
            .. library.Commands.GroupBy(c => c.Category).OrderBy(g => g.Key)
                .Select(g => new QuickCommandGroupViewModel(g.Key, false, g.Select(c => new QuickCommandViewModel(c, false, false)).ToList()))
        ];
    }
}

/// <summary>The panel's library: the groups, filtered by the search text; a group with no match is left out.</summary>
public sealed class QuickCommandLibraryViewModel : ReactiveObject
{
    private readonly QuickCommandStore _store;
    private List<QuickCommandGroupViewModel> _groups = [];

    public QuickCommandLibraryViewModel(QuickCommandStore store)
    {
        _store = store;
        // Every store change rebuilds the groups and refreshes the filtered view.
        store.Changed += (_, _) => Reload();
        Reload();
    }

    public string SearchText
    {
        get;
        set
        {
            this.RaiseAndSetIfChanged(ref field, value);
            // FilteredGroups is computed from SearchText, so its change is raised by hand.
            this.RaisePropertyChanged(nameof(FilteredGroups));
        }
    } = "";

    /// <summary>
    /// An empty search returns the stored groups themselves. Any other search builds new groups
    /// that keep the commands whose name or command text contains the search text, ignoring case.
    /// Description and category are not searched, and groups left empty are dropped.
    /// </summary>
    public IReadOnlyList<QuickCommandGroupViewModel> FilteredGroups => SearchText.Length == 0 ? _groups :
        _groups.Select(g => new QuickCommandGroupViewModel(g.Name, g.IsDefault, g.Commands.Where(c =>
                c.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase) || c.CommandText.Contains(SearchText, StringComparison.OrdinalIgnoreCase)).ToList()))
            .Where(g => g.Commands.Count > 0).ToList();

    private void Reload()
    {
        _groups = QuickCommandGroupViewModel.From(_store);
        this.RaisePropertyChanged(nameof(FilteredGroups));
    }
}

/// <summary>A connected terminal the panel can send to.</summary>
public sealed class QuickCommandTargetViewModel(TerminalTabViewModel terminal, Action changed) : ReactiveObject
{
    public TerminalTabViewModel Terminal { get; } = terminal;
    public string DisplayName => Terminal.Title;
    /// <summary>
    /// The callback runs on every set, even when the value is unchanged, so the runner recounts the
    /// selection each time.
    /// </summary>
    public bool IsSelected
    {
        get;
        set
        {
            this.RaiseAndSetIfChanged(ref field, value);
            changed();
        }
    }
}

/// <summary>The quick-commands panel beside the terminal: a click sends a command to the chosen terminals, or to the current one.</summary>
public sealed class QuickCommandRunnerViewModel : ReactiveObject
{
    private readonly DockWorkspace _workspace;

    public QuickCommandRunnerViewModel(QuickCommandStore store, DockWorkspace workspace)
    {
        _workspace = workspace;
        Library = new QuickCommandLibraryViewModel(store);
        // Each change to IsSelected notifies the runner, so selecting all terminals raises the
        // counts once per target.
        SelectAllTargetsCommand = ReactiveCommand.Create(() => { foreach (var t in Targets) t.IsSelected = true; });
        ClearTargetSelectionCommand = ReactiveCommand.Create(() => { foreach (var t in Targets) t.IsSelected = false; });
        SendCommand = ReactiveCommand.Create<QuickCommandViewModel>(Send);
        // Opening, closing or rearranging documents can add or remove terminals, so the target
        // list is rebuilt.
        workspace.LayoutChanged += (_, _) => RefreshTargets();
        RefreshTargets();
    }

    public QuickCommandLibraryViewModel Library { get; }
    public ObservableCollection<QuickCommandTargetViewModel> Targets { get; } = [];
    public bool HasTargets => Targets.Count > 0;
    public bool HasSelectedTargets => SelectedTargetCount > 0;
    public int SelectedTargetCount => Targets.Count(t => t.IsSelected);
    public ReactiveCommand<RxVoid, RxVoid> SelectAllTargetsCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> ClearTargetSelectionCommand { get; }
    public ReactiveCommand<QuickCommandViewModel, RxVoid> SendCommand { get; }

    /// <summary>Lists the connected terminals again, keeping the choice of those still there.</summary>
    public void RefreshTargets()
    {
        // Checked terminals are remembered by reference, so a terminal that is still open stays
        // checked after the rebuild.
        var selected = Targets.Where(t => t.IsSelected).Select(t => t.Terminal).ToHashSet();
        Targets.Clear();
        // Only documents that hold a TerminalTabViewModel and are connected at this moment become
        // targets.
        foreach (var terminal in _workspace.Documents.OfType<TerminalDocument>().Select(d => d.Terminal).OfType<TerminalTabViewModel>().Where(t => t.IsConnected))
            Targets.Add(new QuickCommandTargetViewModel(terminal, OnSelectionChanged) { IsSelected = selected.Contains(terminal) });
        this.RaisePropertyChanged(nameof(HasTargets));
        // This raises the counts once after the rebuild, since clearing the list does not call the
        // selection callback.
        OnSelectionChanged();
    }

    private void OnSelectionChanged()
    {
        this.RaisePropertyChanged(nameof(SelectedTargetCount));
        this.RaisePropertyChanged(nameof(HasSelectedTargets));
    }

    /// <summary>A control character goes as it is; a command line ends with Enter.</summary>
    private void Send(QuickCommandViewModel command)
    {
        // If any terminal is checked, the command goes to those terminals. Otherwise it goes to
        // the active document's terminal when that terminal is connected. With neither, the list
        // is empty and the click sends nothing.
        var targets = HasSelectedTargets ? Targets.Where(t => t.IsSelected).Select(t => t.Terminal)
            : (_workspace.ActiveDocument as TerminalDocument)?.Terminal is { IsConnected: true } current ? [current] : [];
        // Only trailing newlines are replaced by one carriage return: "ls -la\n\n" is sent as "ls
        // -la\r", while "a\nb" keeps its inner newline and becomes "a\nb\r".
        var text = command.CommandText.Length == 1 && char.IsControl(command.CommandText[0]) ? command.CommandText : command.CommandText.TrimEnd('\n') + "\r";
        foreach (var terminal in targets)
            terminal.SendInput(System.Text.Encoding.UTF8.GetBytes(text));
    }
}

/// <summary>The Quick commands settings page: add a command to a new or existing category, edit one, or override a built-in one.</summary>
public sealed class QuickCommandEditorViewModel : ReactiveObject
{
    private readonly QuickCommandStore _store;

    public QuickCommandEditorViewModel(QuickCommandStore store)
    {
        _store = store;
        SaveNewCommandCommand = ReactiveCommand.Create(SaveNew);
        SaveEditCommand = ReactiveCommand.Create(SaveEdit);
        // Clearing EditingCommand runs its setter, which empties the name, text and description.
        CancelEditCommand = ReactiveCommand.Create(() => { EditingCommand = null; });
        store.Changed += (_, _) => Reload();
        Reload();
    }

    public IReadOnlyList<QuickCommandGroupViewModel> Groups { get; private set => this.RaiseAndSetIfChanged(ref field, value); } = [];
    public IReadOnlyList<QuickCommandViewModel> Commands => Groups.SelectMany(g => g.Commands).ToList();
    /// <summary>
    /// The built-in group is left out, since user commands may not be saved under the built-in
    /// category.
    /// </summary>
    public IReadOnlyList<string> Categories => Groups.Where(g => !g.IsDefault).Select(g => g.Name).ToList();
    /// <summary>
    /// This reads the store afresh on every get. Reload raises it so bindings can read it again.
    /// </summary>
    public bool HasBuiltInChanges => _store.Load().BuiltInOverrides.Count > 0;
    public string? ErrorMessage { get; private set => this.RaiseAndSetIfChanged(ref field, value); }

    /// <summary>The command in the editor; choosing one loads its fields, and leaving it (saved or cancelled) clears them.</summary>
    public QuickCommandViewModel? EditingCommand
    {
        get;
        set
        {
            // This is taken before the change, so the fields are cleared only when an edit ends.
            // Going from null to null leaves a half-typed new command as it is.
            var wasEditing = field is not null;
            this.RaiseAndSetIfChanged(ref field, value);
            ErrorMessage = null;
            if (value is not null)
                (NewName, NewCategory, NewCommandText, NewDescription) = (value.Name, value.Category, value.CommandText, value.Description);
            else if (wasEditing)
                (NewName, NewCommandText, NewDescription) = ("", "", "");
        }
    }

    /// <summary>Choosing a group makes it the category of the next command.</summary>
    public QuickCommandGroupViewModel? SelectedEditGroup
    {
        get;
        set
        {
            this.RaiseAndSetIfChanged(ref field, value);
            // Choosing the built-in group leaves NewCategory alone, because Validate rejects that
            // category.
            if (value is { IsDefault: false })
                NewCategory = value.Name;
        }
    }

    public string NewName { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public string NewCategory { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public string NewCommandText { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public string NewDescription { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public ReactiveCommand<RxVoid, RxVoid> SaveNewCommandCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> SaveEditCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> CancelEditCommand { get; }

    private bool Validate()
    {
        // The checks run in order: a blank name or blank text gives the name-and-text error first,
        // and only then is a blank category checked. A category that trims to the built-in
        // category's name is rejected too.
        ErrorMessage = string.IsNullOrWhiteSpace(NewName) || string.IsNullOrWhiteSpace(NewCommandText) ? Strings.Get("QuickCmd_ErrorNameText")
            : string.IsNullOrWhiteSpace(NewCategory) || NewCategory.Trim() == QuickCommandStore.BuiltInCategory ? Strings.Get("QuickCmd_ErrorCategory")
            : null;
        return ErrorMessage is null;
    }

    /// <summary>
    /// Name and category are trimmed. The command text and description are kept as typed, so the
    /// spacing in a multi-line command survives.
    /// </summary>
    private QuickCommand Typed(Guid id) => new() { Id = id, Name = NewName.Trim(), Category = NewCategory.Trim(), CommandText = NewCommandText, Description = NewDescription };

    /// <summary>
    /// On success, name, text and description are cleared but NewCategory is kept, so several
    /// commands can be added to one category in a row.
    /// </summary>
    private void SaveNew()
    {
        if (!Validate())
            return;
        var library = _store.Load();
        // A new command always gets a fresh Guid, so two commands with the same name can exist
        // side by side.
        library.Commands.Add(Typed(Guid.NewGuid()));
        _store.Save(library);
        (NewName, NewCommandText, NewDescription) = ("", "", "");
    }

    /// <summary>A user command is replaced; a built-in one is overridden (its original kept) when the box is checked, restored when not.</summary>
    private void SaveEdit()
    {
        // With nothing in the editor, saving does nothing.
        if (EditingCommand is not { } editing)
            return;
        var library = _store.Load();
        if (editing.IsDefault)
        {
            // The original comes from the static built-in list, matched by Id. First throws if no
            // built-in has that Id.
            var backup = QuickCommandStore.BuiltIns.First(b => b.Id == editing.Command.Id);
            // Any earlier override is dropped first, so saving with the box unchecked restores the
            // built-in, and saving with it checked replaces the override rather than adding a
            // second one.
            library.BuiltInOverrides.RemoveAll(o => o.Backup.Id == backup.Id);
            if (editing.IsBuiltInOverride == true)
            {
                // Only name and text are checked here, because an override's category is cleared
                // below.
                if (string.IsNullOrWhiteSpace(NewName) || string.IsNullOrWhiteSpace(NewCommandText))
                {
                    ErrorMessage = Strings.Get("QuickCmd_ErrorNameText");
                    return;
                }
                var replacement = Typed(backup.Id);
                replacement.Category = "";
                // The pair is a copy of the original as backup and the replacement under the same
                // Id, which is the link that From relies on.
                library.BuiltInOverrides.Add(new QuickCommandOverride(backup.Copy(), replacement));
            }
        }
        else
        {
            if (!Validate())
                return;
            // If the command is no longer in the stored library, nothing is replaced, but the
            // library is still saved and the editor closed.
            var at = library.Commands.FindIndex(c => c.Id == editing.Command.Id);
            if (at >= 0)
                library.Commands[at] = Typed(editing.Command.Id);
        }
        _store.Save(library);
        // Clearing the edited command ends the edit and empties the fields through the setter.
        EditingCommand = null;
    }

    private void Reload()
    {
        // Groups raises its own change. Commands, Categories and HasBuiltInChanges are computed
        // from the groups or the store, so they are raised here.
        Groups = QuickCommandGroupViewModel.From(_store);
        this.RaisePropertyChanged(nameof(Commands));
        this.RaisePropertyChanged(nameof(Categories));
        this.RaisePropertyChanged(nameof(HasBuiltInChanges));
    }
}
