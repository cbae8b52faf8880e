/*
 * Shows the audit log as rows filtered by category, problem flag and a search text, with counts
 * for a summary line. LoadAsync reads every entry once, resolves current session names and
 * reverses the order read. Each filter setter then recomputes the visible rows from that loaded
 * list, without reading the log again.
 */
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Data;
using VelaShell.Core.Resources;
using VelaShell.Services;

namespace VelaShell.ViewModels;

/// <summary>One row of the audit log window.</summary>
public sealed record AuditLogRow(AuditEntry Entry, string SessionDisplay)
{
    public string TimestampText => Entry.Time.ToString("yyyy-MM-dd HH:mm:ss");
    /// <summary>
    /// The category's display text is looked up by the "Audit_" prefix plus its stored name.
    /// </summary>
    public string CategoryText => Strings.Get("Audit_" + Entry.Category);
    public string ActionText => Entry.Action;
    public string ActionTooltip => Entry.Action;
    public string DetailText => Entry.Detail;
    public bool IsProblem => Entry.IsProblem;
}

/// <summary>The audit log window: the recorded security events, filtered by category, problems and a search.</summary>
public sealed class AuditLogViewModel : ReactiveObject
{
    /// <summary>
    /// The order must match Roles: role index i above zero selects Categories[i - 1].
    /// </summary>
    public static readonly string[] Categories = ["Connection", "HostKey", "Key", "Credential", "Launch"];

    private readonly IAuditLogService _log;
    private readonly ISessionRepository? _sessions;
    private IReadOnlyList<AuditLogRow> _all = [];

    public AuditLogViewModel(IAuditLogService log, ISessionRepository? sessions)
    {
        (_log, _sessions) = (log, sessions);
        // Index 0 is the "all" entry, followed by one label per category in the same order.
        Roles = [Strings.Get("Audit_All"), .. Categories.Select(c => Strings.Get("Audit_" + c))];
        RefreshCommand = ReactiveCommand.CreateFromTask(LoadAsync);
    }

    public IReadOnlyList<string> Roles { get; }
    /// <summary>
    /// Each filter setter refilters at once, so the view updates as the user types or toggles.
    /// </summary>
    public int SelectedRoleIndex { get; set { this.RaiseAndSetIfChanged(ref field, value); Filter(); } }
    public bool OnlyProblems { get; set { this.RaiseAndSetIfChanged(ref field, value); Filter(); } }
    public string SearchText { get; set { this.RaiseAndSetIfChanged(ref field, value); Filter(); } } = "";
    public IReadOnlyList<AuditLogRow> Rows { get; private set => this.RaiseAndSetIfChanged(ref field, value); } = [];
    public bool IsEmpty => Rows.Count == 0;
    public string Summary => Strings.Format("Audit_Summary", Rows.Count, _all.Count, _all.Count(r => r.IsProblem));
    public ReactiveCommand<RxVoid, RxVoid> RefreshCommand { get; }

    public async Task LoadAsync()
    {
        // Without a session repository no names are resolved, and every row keeps the name stored
        // in its entry.
        var names = _sessions?.GetAll().ToDictionary(s => s.Id, s => s.DisplayName) ?? [];
        _all = (await _log.ReadAsync()).Reverse()
            .Select(e => new AuditLogRow(e, e.SessionId is { } id && names.TryGetValue(id, out var name) ? name : e.SessionName)).ToList();
        Filter();
    }

    private void Filter()
    {
        // An index of zero or below, including -1 for no selection, means all categories.
        Rows = _all.Where(r => SelectedRoleIndex <= 0 || r.Entry.Category == Categories[SelectedRoleIndex - 1])
            .Where(r => !OnlyProblems || r.IsProblem)
            .Where(r => SearchText.Length == 0 || new[] { r.ActionText, r.DetailText, r.SessionDisplay }.Any(t => t.Contains(SearchText, StringComparison.OrdinalIgnoreCase)))
            .ToList();
        // Both values are computed from Rows and the loaded list, so their change notices are
        // raised by hand after each filter.
        this.RaisePropertyChanged(nameof(IsEmpty));
        this.RaisePropertyChanged(nameof(Summary));
    }
}
