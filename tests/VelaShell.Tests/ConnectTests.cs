/*
 * Headless end-to-end tests for SSH sessions against a loopback server. They cover a password
 * login whose terminal runs commands and follows the terminal settings, a wrong password that is
 * cancelled and then retried with the corrected saved profile, and a connection that ends by
 * itself and can be reopened from its toast and its notification.
 */
using Avalonia.Headless.XUnit;
using ReactiveUI.Primitives;
using Avalonia.VisualTree;
using VelaShell.Core.Models;
using VelaShell.Docking;

namespace VelaShell.Tests;

public class ConnectTests
{
    [AvaloniaFact]
    public void A_session_connects_by_password_and_its_terminal_runs_commands_with_the_terminal_settings()
    {
        var window = Loopback.MainWindow();
        var terminal = Loopback.Connect(window, Loopback.Profile());

        Assert.True(terminal.IsConnected);
        Assert.True(window.ViewModel().StatusBar.IsConnected);
        Assert.Equal("bash", window.ViewModel().StatusBar.ShellName);
        // The empty quotes in hel''lo are removed by the shell. Waiting for "hello" therefore
        // proves the command ran, not just that the typed input was echoed back.
        Loopback.Type(terminal, "echo hel''lo; ls /\n");
        Loopback.ReadUntil(window, terminal, "hello");
        Loopback.ReadUntil(window, terminal, "etc");

        var options = Loopback.Service<VelaShell.ViewModels.SettingsViewModel>();
        (options.ColorSchemeIndex, options.TerminalFontSize, options.Settings.TerminalBackground, options.TerminalBehavior.Padding) = (3, 15, "#102030", 4);
        var control = window.GetVisualDescendants().OfType<Iciclecreek.Terminal.TerminalControl>().Single();
        Assert.Equal((0xFF5555, 0xBD93F9), (control.Terminal!.Colors[1], control.Terminal.Colors[4]));
        Assert.Equal((0xF8F8F2, 0x102030), (control.Terminal.Colors.Foreground, control.Terminal.Colors.Background));
        Assert.Equal(15, control.FontSize);
        Assert.Equal(Avalonia.Media.Color.Parse("#102030"), ((Avalonia.Media.ISolidColorBrush)control.Background!).Color);
        // Layout must run before Bounds reflects the new padding. A padding of 4 places the
        // control at (4, 4).
        window.UpdateLayout();
        Assert.Equal(new Avalonia.Point(4, 4), control.Bounds.Position);

        // Closing the terminal tab disconnects it and disposes the SSH client, so even reading
        // IsConnected afterwards throws ObjectDisposedException.
        window.ViewModel().Workspace.RequestClose(window.ViewModel().Workspace.Documents.OfType<TerminalDocument>().Single());
        Assert.False(terminal.IsConnected);
        Assert.Equal(SessionStatus.Disconnected, terminal.Session.Status);
        Assert.Throws<ObjectDisposedException>(() => terminal.Session.Client.IsConnected);
    }

    [AvaloniaFact]
    public void A_wrong_password_shows_the_error_and_retry_connects_with_the_session_as_saved_since()
    {
        var window = Loopback.MainWindow();
        var profile = Loopback.Profile(password: "wrong");
        var sessions = Loopback.Service<VelaShell.Core.Data.ISessionRepository>();
        // The profile is saved before connecting because Retry reads the session as it is stored,
        // not the object that was passed in.
        sessions.Save([profile]);
        var connecting = window.ViewModel().Connect(profile);
        var (prompt, login) = Loopback.Dialog<VelaShell.ViewModels.LoginPromptViewModel>(window);
        Assert.NotEmpty(login.Error!);
        // Pressing the secondary button cancels the login prompt, which ends the attempt with the
        // Login_Cancelled detail.
        Loopback.Press(prompt, primary: false);
        Loopback.WaitUntil(() => connecting.HasError);
        Assert.Equal(VelaShell.Core.Resources.Strings.Get("Login_Cancelled"), connecting.StatusDetail);
        Assert.True(connecting.HasConnectionError);

        var edited = profile.Clone();
        edited.Password = Loopback.Password;
        // Saving the corrected password under the same profile is what lets Retry succeed. The
        // connecting tab is then replaced by a single terminal tab.
        sessions.Save([edited]);
        connecting.Retry();
        Loopback.WaitUntil(() => !window.ViewModel().Workspace.Documents.Contains(connecting));
        Assert.IsType<TerminalDocument>(Assert.Single(window.ViewModel().Workspace.Documents));
    }

    [AvaloniaFact]
    public void A_connection_that_ends_by_itself_posts_a_toast_and_a_notification_that_reconnect()
    {
        var window = Loopback.MainWindow();
        var vm = window.ViewModel();
        // Clears earlier notifications so the single-item and unread-count asserts only see the
        // one this test causes.
        vm.Notifications.ClearAllCommand.Execute().Subscribe();
        var terminal = Loopback.Connect(window, Loopback.Profile());
        // Running exit ends the session from the server side. This is the self-ended case that
        // raises a warning toast and a notification with a reconnect action.
        Loopback.Type(terminal, "exit\n");
        Loopback.WaitUntil(() => vm.Toasts.HasToasts);
        Assert.False(terminal.IsConnected);
        var notification = Assert.Single(vm.Notifications.Items);
        Assert.True(notification.IsWarning && notification.HasAction);
        Assert.Equal(1, vm.Notifications.UnreadCount);

        ((System.Windows.Input.ICommand)vm.Toasts.RunActionCommand).Execute(vm.Toasts.Toasts.Single());
        Loopback.WaitUntil(() => vm.Workspace.Documents.OfType<TerminalDocument>().Count(d => d.Terminal!.IsConnected) == 1);
        ((System.Windows.Input.ICommand)vm.Notifications.OpenCommand).Execute(notification.Id);
        Loopback.WaitUntil(() => vm.Workspace.Documents.OfType<TerminalDocument>().Count(d => d.Terminal!.IsConnected) == 2);
        Assert.Equal(0, vm.Notifications.UnreadCount);
    }
}
