/*
 * Controls a local X server and forwards X11 from terminal sessions to it. ForwardAsync sets up a
 * remote port forward for a display number on a session and sends DISPLAY to its shell. Forwards
 * are tracked with their terminal and dropped when the terminal disconnects. While any forward
 * exists, Poll calls Refresh every second; Refresh runs xlsclients against the local server and
 * turns each forwarded connection that owns a window into one row of Clients. Engine and forward
 * events are posted to the UI thread before they touch state.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Resources;
using VelaShell.Presentation.ViewModels;
using VelaShell.Services;

namespace VelaShell.ViewModels;

/// <summary>An X client shown on the X server panel; Connection is the forwarded connection that carries it.</summary>
public sealed record XServerClientItemViewModel(string Display, string TerminalTabTitle, string LaunchCommand, string LocalClientName, bool IsGrabbing, bool IsRetained)
{
    /// <summary>
    /// Record equality includes this property, so a row with the same text but another connection
    /// counts as different in Refresh.
    /// </summary>
    public X11Connection? Connection { get; init; }
}

/// <summary>The main window's X server: start and stop it, X11 forwarded from terminal sessions, and its panel with the socket and the X clients.</summary>
public sealed class XServerToggleViewModel : ReactiveObject
{
    private readonly XServerEngine _engine;
    private readonly ToastHostViewModel _toasts;
    private readonly List<(X11Forward Forward, TerminalTabViewModel Terminal)> _forwards = [];
    /// <summary>
    /// _refreshing and _refreshAgain fold overlapping refreshes into one rerun; _polling keeps a
    /// single poll loop.
    /// </summary>
    private bool _refreshing, _refreshAgain, _polling;

    public XServerToggleViewModel(XServerEngine engine, ToastHostViewModel toasts)
    {
        (_engine, _toasts) = (engine, toasts);
        StartCommand = ReactiveCommand.Create(Start);
        StopCommand = ReactiveCommand.Create(engine.Stop);
        StartOrStopCommand = ReactiveCommand.Create(() => { if (IsRunning) engine.Stop(); else Start(); });
        TogglePanelCommand = ReactiveCommand.Create(() => { IsPanelOpen = !IsPanelOpen; });
        BreakGrabsCommand = ReactiveCommand.Create(engine.BreakGrabs);
        // With no confirmation hook set, the client is disconnected at once.
        DisconnectClientCommand = ReactiveCommand.CreateFromTask<XServerClientItemViewModel>(async client =>
        {
            if (ConfirmDisconnectAsync is null || await ConfirmDisconnectAsync(client.Display))
            {
                client.Connection?.Close();
                Clients.Remove(client);
            }
        });
        Clients.CollectionChanged += (_, _) => this.RaisePropertyChanged(nameof(HasClients));
        // The engine may raise StateChanged off the UI thread, so the update is posted there.
        engine.StateChanged += (_, _) => Dispatcher.UIThread.Post(() =>
        {
            this.RaisePropertyChanged(nameof(IsRunning));
            this.RaisePropertyChanged(nameof(NativeSocket));
            this.RaisePropertyChanged(nameof(StartOrStopText));
            Refresh();
        });
    }

    private void Start()
    {
        try
        {
            Error = null;
            _engine.Start();
            IsPanelOpen = true;
        }
        catch (Exception ex) when (ex is FileNotFoundException or System.ComponentModel.Win32Exception)
        {
            Error = ex.Message;
            _toasts.Show(ex.Message, ToastKind.Error);
        }
    }

    /// <summary>
    /// While the X server runs, the terminal's session forwards the server's port 6000+N here and its shell gets
    /// DISPLAY=localhost:N; N is the session's own with "a display for each session", else the one the sessions share,
    /// or the next one free where that port is taken on the server.
    /// </summary>
    public async Task ForwardAsync(TerminalTabViewModel terminal)
    {
        // With the server stopped nothing is forwarded and DISPLAY is not sent.
        if (!IsRunning)
            return;
        var (perSession, socket) = (_engine.Config.DisplayPerSession, _engine.Socket);
        var used = _forwards.Select(f => f.Forward.Display).ToHashSet();
        // Display numbers start at 10. With a display for each session, numbers held by existing
        // forwards are skipped; for example, with 10 and 11 in use, 12 is tried first. Otherwise
        // 10 is tried first and may be shared.
        for (var display = 10; ; display++)
        {
            if (perSession && used.Contains(display))
                continue;
            try
            {
                // Setting up the forward blocks on SSH, so it runs on the thread pool.
                var forward = await Task.Run(() => new X11Forward(terminal.Session.Client, display, socket));
                _forwards.Add((forward, terminal));
                forward.Changed += () => Dispatcher.UIThread.Post(Refresh);
                terminal.PropertyChanged += (_, e) =>
                {
                    // RemoveAll returning more than zero makes sure the forward is disposed only
                    // once, even when the status is raised again.
                    if (e.PropertyName == nameof(TerminalTabViewModel.ConnectionStatus) && !terminal.IsConnected && _forwards.RemoveAll(f => f.Forward == forward) > 0)
                    {
                        forward.Dispose();
                        Refresh();
                    }
                };
                Poll();
            }
            catch (Renci.SshNet.Common.SshException) when (display < 99)
            {
                continue;
            }
            catch (Renci.SshNet.Common.SshException)
            {
            }
            // Typed into the shell like input; the leading space keeps it out of history in shells
            // set to ignore lines that start with a space.
            terminal.SendInput(Encoding.UTF8.GetBytes($" export DISPLAY=localhost:{display}\n"));
            return;
        }
    }

    /// <summary>Refreshes the client list each second while sessions forward.</summary>
    private async void Poll()
    {
        if (_polling)
            return;
        _polling = true;
        // The loop ends once no forward remains, and the flag then lets a later forward start it
        // again.
        while (_forwards.Count > 0)
        {
            await Task.Delay(1000);
            Refresh();
        }
        _polling = false;
    }

    /// <summary>The X server's clients that came through a forward, one row a client, from xlsclients.</summary>
    private async void Refresh()
    {
        // A refresh asked for during another one only marks a rerun; the running one drops its
        // result and starts again after its await.
        if (_refreshing)
        {
            _refreshAgain = true;
            return;
        }
        _refreshing = true;
        // A snapshot of every live connection with its forward and terminal, taken before the
        // await.
        var live = _forwards.SelectMany(f => f.Forward.Connections.Select(c => (f.Forward, f.Terminal, Connection: c))).ToList();
        // The local server's own display, not the forwarded number.
        var display = $":{_engine.Config.DisplayNumber}";
        // Skips running xlsclients when nothing is connected or the server is stopped; otherwise
        // the process runs off the UI thread.
        var windows = live.Count == 0 || !IsRunning ? [] : await Task.Run(() => ListWindows(display));
        _refreshing = false;
        if (_refreshAgain)
        {
            _refreshAgain = false;
            Refresh();
            return;
        }
        // Pairs each window with the connection that owns its id, drops windows that no forward
        // carries, and keeps one row per connection (its first window). The row shows the
        // forwarded display, for example "localhost:10".
        var rows = windows.Select(w => (Window: w, Owner: live.FirstOrDefault(l => l.Connection.Owns(w.Id))))
            .Where(x => x.Owner.Connection is not null).GroupBy(x => x.Owner.Connection).Select(g => g.First())
            .Select(x => new XServerClientItemViewModel($"localhost:{x.Owner.Forward.Display}", x.Owner.Terminal.Title, x.Window.Command, x.Window.Name, false, false)
                { Connection = x.Owner.Connection }).ToList();
        // An unchanged list leaves the collection untouched, so no change events are raised.
        if (rows.SequenceEqual(Clients))
            return;
        Clients.Clear();
        foreach (var row in rows)
            Clients.Add(row);
    }

    /// <summary>The top-level windows of the X server's clients with their command and name, as `xlsclients -l` (x11-utils) tells them.</summary>
    private static List<(uint Id, string Command, string Name)> ListWindows(string display)
    {
        var windows = new List<(uint Id, string Command, string Name)>();
        try
        {
            using var process = Process.Start(new ProcessStartInfo("xlsclients", ["-l", "-display", display])
                { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false })!;
            foreach (var line in process.StandardOutput.ReadToEnd().Split('\n').Select(l => l.Trim()))
            {
                // A header such as "Window 0x1a00001:" starts an entry; the hex id is parsed with
                // the colon trimmed. The Command and Name lines that follow fill the latest entry,
                // and other lines are ignored.
                if (line.StartsWith("Window "))
                    windows.Add((Convert.ToUInt32(line[7..].TrimEnd(':'), 16), "", ""));
                else if (windows.Count > 0 && line.StartsWith("Command:"))
                    windows[^1] = windows[^1] with { Command = line[8..].Trim() };
                else if (windows.Count > 0 && line.StartsWith("Name:"))
                    windows[^1] = windows[^1] with { Name = line[5..].Trim() };
            }
            // Standard output has already been read to its end, so waiting for the exit cannot
            // block on a full pipe.
            process.WaitForExit();
        }
        catch (System.ComponentModel.Win32Exception ex)
        {
            // Raised when xlsclients cannot be started; it is logged, and the windows parsed so
            // far (none) are returned.
            FireAndForget.Log(nameof(ListWindows), ex);
        }
        return windows;
    }

    public bool IsRunning => _engine.IsRunning;
    public string StartOrStopText => Strings.Get(IsRunning ? "XServer_PanelStop" : "XServer_Start");
    /// <summary>
    /// Empty while the server is stopped.
    /// </summary>
    public string NativeSocket => IsRunning ? _engine.Socket : "";
    public string? Error { get; private set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool IsPanelOpen { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    /// <summary>X clients that terminal sessions forward to this server.</summary>
    public ObservableCollection<XServerClientItemViewModel> Clients { get; } = [];
    public bool HasClients => Clients.Count > 0;
    /// <summary>
    /// Receives the client's display text and decides whether DisconnectClientCommand goes ahead.
    /// </summary>
    public Func<string, Task<bool>>? ConfirmDisconnectAsync { get; set; }
    public ReactiveCommand<RxVoid, RxVoid> StartCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> StopCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> StartOrStopCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> TogglePanelCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> BreakGrabsCommand { get; }
    public ReactiveCommand<XServerClientItemViewModel, RxVoid> DisconnectClientCommand { get; }
}
