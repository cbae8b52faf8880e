/*
 * Backs the status bar. It holds plain settable fields for the active session, an encoding choice,
 * a monitor toggle, and a live list of background jobs. Track adds a job on the UI thread and
 * removes it when the returned handle is disposed. Each add, remove or job property change raises
 * every computed summary, so the count text and the averaged progress stay current.
 */
using System.Collections.ObjectModel;
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Resources;

namespace VelaShell.Presentation.ViewModels;

/// <summary>The bottom bar: the active session's state, running background work and the terminal encoding.</summary>
public sealed class StatusBarViewModel : ReactiveObject
{
    private bool _isConnected;
    private string _connectionInfo = "";
    private string _latency = "";
    private string _uptime = "";
    private string _serverInfo = "";
    private string _terminalSize = "";
    private string _shellName = "";
    private string _sessionInfo = "";
    private string _currentEncoding = "UTF-8";
    private bool _isMonitorOpen;

    public StatusBarViewModel()
    {
        // Adding or removing a job refreshes every summary computed from the list.
        BackgroundActivities.CollectionChanged += (_, _) => RaiseActivityChanged();
        // The monitor can be toggled only while IsConnected is true.
        ToggleMonitorCommand = ReactiveCommand.Create(() => { IsMonitorOpen = !IsMonitorOpen; }, this.WhenAnyValue(x => x.IsConnected));
        // Any string is accepted here. Nothing checks it against Encodings.
        ChangeEncodingCommand = ReactiveCommand.Create<string>(encoding => CurrentEncoding = encoding);
    }

    public bool IsConnected { get => _isConnected; set => this.RaiseAndSetIfChanged(ref _isConnected, value); }
    public string ConnectionInfo { get => _connectionInfo; set => this.RaiseAndSetIfChanged(ref _connectionInfo, value); }
    public string Latency { get => _latency; set => this.RaiseAndSetIfChanged(ref _latency, value); }
    public string Uptime { get => _uptime; set => this.RaiseAndSetIfChanged(ref _uptime, value); }
    public string ServerInfo { get => _serverInfo; set => this.RaiseAndSetIfChanged(ref _serverInfo, value); }
    public string TerminalSize { get => _terminalSize; set => this.RaiseAndSetIfChanged(ref _terminalSize, value); }
    public string ShellName { get => _shellName; set => this.RaiseAndSetIfChanged(ref _shellName, value); }

    public string SessionInfo
    {
        get => _sessionInfo;
        set
        {
            this.RaiseAndSetIfChanged(ref _sessionInfo, value);
            this.RaisePropertyChanged(nameof(HasSessionInfo));
        }
    }

    public bool HasSessionInfo => SessionInfo.Length > 0;

    public IReadOnlyList<string> Encodings { get; } = ["UTF-8", "GBK", "GB18030", "Big5", "Shift_JIS", "EUC-KR", "ISO-8859-1", "Windows-1252"];
    public string CurrentEncoding { get => _currentEncoding; set => this.RaiseAndSetIfChanged(ref _currentEncoding, value); }
    public ReactiveCommand<string, RxVoid> ChangeEncodingCommand { get; }

    public bool IsMonitorOpen
    {
        get => _isMonitorOpen;
        set
        {
            this.RaiseAndSetIfChanged(ref _isMonitorOpen, value);
            this.RaisePropertyChanged(nameof(MonitorToolTip));
        }
    }

    public string MonitorToolTip => Strings.Get(IsMonitorOpen ? "Status_HideMonitor" : "Status_ShowMonitor");
    public ReactiveCommand<RxVoid, RxVoid> ToggleMonitorCommand { get; }

    public ObservableCollection<BackgroundActivityItem> BackgroundActivities { get; } = [];

    /// <summary>Lists a background job, with its progress, until the returned handle is disposed; any thread may call it.</summary>
    public IDisposable Track(BackgroundActivityItem item)
    {
        // A named local function is used so the same delegate can be unsubscribed when the job
        // ends.
        void Changed(object? sender, System.ComponentModel.PropertyChangedEventArgs e) => RaiseActivityChanged();
        // The add is posted to the UI thread because Track may be called from any thread. The
        // removal is posted the same way, so it is queued after the add even when the handle is
        // disposed at once.
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            item.PropertyChanged += Changed;
            BackgroundActivities.Add(item);
        });
        // Each Dispose posts the removal. A second Dispose finds the item already gone, and the
        // unsubscribe has nothing to remove.
        return new Ending(() => Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            item.PropertyChanged -= Changed;
            BackgroundActivities.Remove(item);
        }));
    }

    private sealed class Ending(Action end) : IDisposable
    {
        public void Dispose() => end();
    }
    public bool HasBackgroundActivities => BackgroundActivities.Count > 0;
    public string BackgroundActivitySummary => string.Join(Environment.NewLine, BackgroundActivities.Select(a => a.Title));
    /// <summary>
    /// One job shows its own title. Any other count, zero included, shows the formatted count text.
    /// </summary>
    public string BackgroundActivityText => BackgroundActivities.Count == 1
        ? BackgroundActivities[0].Title
        : Strings.Format("Status_BackgroundTasksCount", BackgroundActivities.Count);
    /// <summary>
    /// The bar is indeterminate only when no job reports a percentage.
    /// </summary>
    public bool IsBackgroundProgressIndeterminate => !BackgroundActivities.Any(a => a.HasProgress);
    /// <summary>
    /// Only jobs with a known percentage are averaged: jobs at 40 and 80 plus one unknown give 60.
    /// With none known, DefaultIfEmpty makes the result 0.
    /// </summary>
    public double BackgroundProgress => BackgroundActivities.Where(a => a.HasProgress).Select(a => a.Progress).DefaultIfEmpty().Average();

    private void RaiseActivityChanged()
    {
        this.RaisePropertyChanged(nameof(HasBackgroundActivities));
        this.RaisePropertyChanged(nameof(BackgroundActivitySummary));
        this.RaisePropertyChanged(nameof(BackgroundActivityText));
        this.RaisePropertyChanged(nameof(IsBackgroundProgressIndeterminate));
        this.RaisePropertyChanged(nameof(BackgroundProgress));
    }
}

/// <summary>One running background job: a title, an optional detail and progress 0–100 when known.</summary>
public sealed class BackgroundActivityItem : ReactiveObject
{
    private string _detail = "";
    private double? _percent;

    public BackgroundActivityItem(string title) => Title = title;

    public string Title { get; }

    public string Detail
    {
        get => _detail;
        set
        {
            this.RaiseAndSetIfChanged(ref _detail, value);
            this.RaisePropertyChanged(nameof(HasDetail));
        }
    }

    public bool HasDetail => Detail.Length > 0;

    public double? Percent
    {
        get => _percent;
        set
        {
            this.RaiseAndSetIfChanged(ref _percent, value);
            // Progress, HasProgress and ProgressText are all computed from Percent, so they are
            // raised with it.
            this.RaisePropertyChanged(nameof(Progress));
            this.RaisePropertyChanged(nameof(HasProgress));
            this.RaisePropertyChanged(nameof(ProgressText));
        }
    }

    public bool HasProgress => Percent.HasValue;
    /// <summary>
    /// An unknown percentage reads as 0 here. HasProgress tells the two cases apart.
    /// </summary>
    public double Progress => Percent ?? 0;
    /// <summary>
    /// The percentage is rounded to a whole number, so 42.6 shows as "43%".
    /// </summary>
    public string ProgressText => $"{Progress:0}%";
}
