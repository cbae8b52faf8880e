using System.Collections.ObjectModel;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Services;

namespace VelaShell.ViewModels;

/// <summary>An X client shown on the X server panel.</summary>
public sealed record XServerClientItemViewModel(string Display, string TerminalTabTitle, string LaunchCommand, string LocalClientName, bool IsGrabbing, bool IsRetained);

/// <summary>The main window's X server: start and stop it, and its panel with the socket and the X clients.</summary>
public sealed class XServerToggleViewModel : ReactiveObject
{
    private readonly XServerEngine _engine;

    public XServerToggleViewModel(XServerEngine engine)
    {
        _engine = engine;
        StartCommand = ReactiveCommand.Create(() =>
        {
            try
            {
                Error = null;
                engine.Start();
                IsPanelOpen = true;
            }
            catch (Exception ex) when (ex is FileNotFoundException or System.ComponentModel.Win32Exception)
            {
                Error = ex.Message;
            }
        });
        StopCommand = ReactiveCommand.Create(engine.Stop);
        TogglePanelCommand = ReactiveCommand.Create(() => { IsPanelOpen = !IsPanelOpen; });
        BreakGrabsCommand = ReactiveCommand.Create(engine.BreakGrabs);
        DisconnectClientCommand = ReactiveCommand.CreateFromTask<XServerClientItemViewModel>(async client =>
        {
            if (ConfirmDisconnectAsync is null || await ConfirmDisconnectAsync(client.Display))
                Clients.Remove(client);
        });
        Clients.CollectionChanged += (_, _) => this.RaisePropertyChanged(nameof(HasClients));
        engine.StateChanged += (_, _) => Dispatcher.UIThread.Post(() =>
        {
            this.RaisePropertyChanged(nameof(IsRunning));
            this.RaisePropertyChanged(nameof(NativeSocket));
        });
    }

    public bool IsRunning => _engine.IsRunning;
    public string NativeSocket => IsRunning ? _engine.Socket : "";
    public string? Error { get; private set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool IsPanelOpen { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    /// <summary>X clients that terminal sessions forward to this server.</summary>
    public ObservableCollection<XServerClientItemViewModel> Clients { get; } = [];
    public bool HasClients => Clients.Count > 0;
    public Func<string, Task<bool>>? ConfirmDisconnectAsync { get; set; }
    public ReactiveCommand<RxVoid, RxVoid> StartCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> StopCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> TogglePanelCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> BreakGrabsCommand { get; }
    public ReactiveCommand<XServerClientItemViewModel, RxVoid> DisconnectClientCommand { get; }
}
