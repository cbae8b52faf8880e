using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Presentation.ViewModels;

namespace VelaShell.ViewModels;

/// <summary>The main window: the status bar, toasts and notification centre over the workspace.</summary>
public sealed class MainWindowViewModel : ReactiveObject
{
    public MainWindowViewModel(StatusBarViewModel statusBar, ToastHostViewModel toasts, NotificationPanelViewModel notifications)
    {
        StatusBar = statusBar;
        Toasts = toasts;
        Notifications = notifications;
        ToggleNotificationsCommand = ReactiveCommand.Create(() => { Notifications.IsOpen = !Notifications.IsOpen; });
    }

    public StatusBarViewModel StatusBar { get; }
    public ToastHostViewModel Toasts { get; }
    public NotificationPanelViewModel Notifications { get; }
    public ReactiveCommand<RxVoid, RxVoid> ToggleNotificationsCommand { get; }
}
