using System.ComponentModel;
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Data;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Docking;
using VelaShell.Docking.ViewModels;
using VelaShell.Presentation.ViewModels;
using VelaShell.Services;
using VelaShell.Services.Ssh;

namespace VelaShell.ViewModels;

/// <summary>The main window: the session list, the dock workspace, the status bar, toasts and notifications.</summary>
public sealed class MainWindowViewModel : ReactiveObject
{
    private readonly SshConnector _connector;
    private readonly ISessionRepository _sessions;
    private readonly AppSettings _settings;
    private readonly JsonBookmarkStore _bookmarks;
    private readonly Core.Recording.ISessionRecordingStore _recordings;
    private TerminalTabViewModel? _activeTerminal;

    public MainWindowViewModel(DockWorkspace workspace, SidebarViewModel sidebar, SshConnector connector, ISessionRepository sessions,
        StatusBarViewModel statusBar, ToastHostViewModel toasts, NotificationPanelViewModel notifications,
        QuickCommandRunnerViewModel quickCommands, ISettingsService settings, FileTransferViewModel transfers, JsonBookmarkStore bookmarks,
        Core.Recording.ISessionRecordingStore recordings, XServerToggleViewModel xServer)
    {
        XServerToggle = xServer;
        _recordings = recordings;
        (Transfers, _bookmarks) = (transfers, bookmarks);
        QuickCommands = quickCommands;
        _settings = settings.Settings;
        _settings.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(AppSettings.ShowQuickCommandsPanel))
                this.RaisePropertyChanged(nameof(IsQuickCommandsVisible));
        };
        Workspace = workspace;
        Sidebar = sidebar;
        _connector = connector;
        _sessions = sessions;
        StatusBar = statusBar;
        Toasts = toasts;
        Notifications = notifications;
        ToggleNotificationsCommand = ReactiveCommand.Create(() => { Notifications.IsOpen = !Notifications.IsOpen; });
        workspace.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(DockWorkspace.ActiveDocument))
                FollowActiveTerminal();
        };
        statusBar.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(StatusBarViewModel.CurrentEncoding) && _activeTerminal is { } terminal)
                terminal.EncodingName = statusBar.CurrentEncoding;
            else if (e.PropertyName == nameof(StatusBarViewModel.IsMonitorOpen))
                this.RaisePropertyChanged(nameof(Monitor));
        };
    }

    public DockWorkspace Workspace { get; }
    public SidebarViewModel Sidebar { get; }
    public StatusBarViewModel StatusBar { get; }
    public ToastHostViewModel Toasts { get; }
    public NotificationPanelViewModel Notifications { get; }
    public ReactiveCommand<RxVoid, RxVoid> ToggleNotificationsCommand { get; }
    public QuickCommandRunnerViewModel QuickCommands { get; }
    public FileTransferViewModel Transfers { get; }
    public XServerToggleViewModel XServerToggle { get; }

    /// <summary>The quick-commands panel shows beside a terminal while the Options page keeps it on.</summary>
    public bool IsQuickCommandsVisible => _settings.ShowQuickCommandsPanel && _activeTerminal is not null;

    /// <summary>The active terminal's resource monitor while the status bar shows it.</summary>
    public ResourceMonitorViewModel? Monitor => StatusBar.IsMonitorOpen && _activeTerminal?.IsConnected == true ? _activeTerminal.ResourceMonitor : null;

    /// <summary>Opens a connecting tab for the session; each try, Reconnect included, uses the session as saved then.</summary>
    public ConnectingDocument Connect(SessionProfile profile)
    {
        var document = new ConnectingDocument(profile.DisplayName, profile.Target,
            async (progress, cancellationToken) =>
            {
                var terminal = await TerminalTabViewModel.OpenAsync(await _connector.ConnectAsync(_sessions.Find(profile.Id) ?? profile, progress, cancellationToken));
                await XServerToggle.ForwardAsync(terminal);
                if (_settings.AutoRecordSessions)
                    terminal.Recorder = _recordings.Start(terminal.Session.Profile, 120, 32);
                return new TerminalDocument(terminal);
            });
        document.Connected += (connecting, opened) =>
        {
            Workspace.Replace(connecting, opened);
            if (opened is TerminalDocument { Terminal: { } shell } && _settings.TerminalBehavior.AutoOpenFileBrowser)
                OpenSftp(shell.Session);
            if (opened is TerminalDocument { Terminal: { } terminal })
                terminal.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == nameof(TerminalTabViewModel.ConnectionError) && terminal.ConnectionError.Length > 0)
                        ReportClosed(profile, terminal.ConnectionError);
                };
        };
        Workspace.Open(document);
        document.Start();
        return document;
    }

    /// <summary>Opens a connecting tab for the session's SFTP tab; once connected, the tab takes its place.</summary>
    public ConnectingDocument OpenSftp(SessionProfile profile)
    {
        var document = new ConnectingDocument("SFTP · " + profile.DisplayName, profile.Target, async (progress, cancellationToken) =>
        {
            var session = await _connector.ConnectAsync(_sessions.Find(profile.Id) ?? profile, progress, cancellationToken);
            try
            {
                return await CreateSftpAsync(session, ownsSession: true, cancellationToken);
            }
            catch
            {
                session.Dispose();
                throw;
            }
        });
        return Open(document);
    }

    /// <summary>A dual SFTP tab over two sessions, or one session twice, each side on a connection of its own.</summary>
    public ConnectingDocument OpenDualSftp(SessionProfile left, SessionProfile right)
    {
        var document = new ConnectingDocument($"SFTP · {left.DisplayName} ⇄ {right.DisplayName}", right.Target, async (progress, cancellationToken) =>
        {
            var opened = new List<IDisposable>();
            try
            {
                async Task<(DualSftpEndpoint, Renci.SshNet.SftpClient)> EndpointAsync(SessionProfile profile)
                {
                    var session = await _connector.ConnectAsync(_sessions.Find(profile.Id) ?? profile, progress, cancellationToken);
                    opened.Add(session);
                    var sftp = await _connector.OpenSftpAsync(session, cancellationToken);
                    opened.Add(sftp);
                    return (new DualSftpEndpoint(profile, Guid.NewGuid(), session, (_, _) =>
                    {
                        session.Dispose();
                        return Task.CompletedTask;
                    }) { Protocol = PluginSdk.Protocols.ProtocolDescriptor.Sftp }, sftp);
                }
                var (leftEnd, leftSftp) = await EndpointAsync(left);
                var (rightEnd, rightSftp) = await EndpointAsync(right);
                var dual = new DualSftpDocumentViewModel(leftEnd, leftSftp, rightEnd, rightSftp, _settings, Transfers);
                await dual.LoadAsync();
                return dual;
            }
            catch
            {
                opened.ForEach(d => d.Dispose());
                throw;
            }
        });
        return Open(document);
    }

    /// <summary>An SFTP tab over a terminal's connection, opened beside it.</summary>
    private void OpenSftp(SshSession session)
    {
        Open(new ConnectingDocument("SFTP · " + session.Profile.DisplayName, session.Profile.Target,
            (_, cancellationToken) => CreateSftpAsync(session, ownsSession: false, cancellationToken)));
    }

    /// <summary>Puts a connecting tab in the workspace and starts it; once connected, the tab it yields takes its place.</summary>
    private ConnectingDocument Open(ConnectingDocument document)
    {
        document.Connected += (connecting, opened) => Workspace.Replace(connecting, opened);
        Workspace.Open(document);
        document.Start();
        return document;
    }

    private async Task<DockTabViewModel> CreateSftpAsync(SshSession session, bool ownsSession, CancellationToken cancellationToken)
    {
        var sftp = await _connector.OpenSftpAsync(session, cancellationToken);
        var document = new SftpDocumentViewModel(session, sftp, ownsSession, _settings, Transfers, _bookmarks, StatusBar);
        await document.LoadAsync();
        return document;
    }

    /// <summary>A terminal's connection ended without the user closing it: a toast and a notification offer to reconnect.</summary>
    private void ReportClosed(SessionProfile profile, string error)
    {
        Toasts.Show(Strings.Format("Toast_ConnectionClosed", profile.DisplayName), ToastKind.Warning, Strings.Get("Reconnect"), () => Connect(profile));
        Notifications.Post(profile.DisplayName, Strings.Get("Notify_ConnectionClosed"), error, isWarning: true,
            Strings.Get("Reconnect"), profile.Target, () => Connect(profile));
    }

    private void FollowActiveTerminal()
    {
        if (_activeTerminal is not null)
            _activeTerminal.PropertyChanged -= OnTerminalChanged;
        _activeTerminal = (Workspace.ActiveDocument as TerminalDocument)?.Terminal;
        if (_activeTerminal is not null)
            _activeTerminal.PropertyChanged += OnTerminalChanged;
        OnTerminalChanged(null, null);
    }

    private void OnTerminalChanged(object? sender, PropertyChangedEventArgs? e)
    {
        var terminal = _activeTerminal;
        var profile = terminal?.Session.Profile;
        StatusBar.IsConnected = terminal?.IsConnected == true;
        StatusBar.ConnectionInfo = profile?.Target ?? "";
        StatusBar.Latency = terminal?.Latency is { } latency ? $"{latency.TotalMilliseconds:0} ms" : "";
        StatusBar.ServerInfo = terminal?.IsConnected == true ? terminal.Session.Client.ConnectionInfo.ServerVersion ?? "" : "";
        StatusBar.SessionInfo = terminal?.ConnectionError ?? "";
        StatusBar.TerminalSize = terminal?.TerminalSize ?? "";
        StatusBar.ShellName = terminal?.ShellName ?? "";
        StatusBar.Uptime = terminal?.IsConnected == true ? (DateTime.Now - terminal.Session.ConnectedAt).ToString(@"hh\:mm") : "";
        if (terminal is not null)
            StatusBar.CurrentEncoding = terminal.EncodingName;
        this.RaisePropertyChanged(nameof(Monitor));
        this.RaisePropertyChanged(nameof(IsQuickCommandsVisible));
        if (e is null || e.PropertyName == nameof(TerminalTabViewModel.IsConnected))
            QuickCommands.RefreshTargets();
    }
}
