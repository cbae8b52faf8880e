/*
 * Drives the headless main window to check that the tunnel help dialog opens from its menu entry
 * and closes four ways: Escape, Enter and each of its two buttons. OpenTunnelHelp and AssertClosed
 * bracket every attempt, so each close is confirmed before the next open, and Assert.Single fails
 * if an earlier dialog is still open.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using VelaShell.Views;

namespace VelaShell.Tests;

public class MainWindowTests
{
    private static TunnelHelpDialog OpenTunnelHelp(MainWindow window)
    {
        window.FindControl<MenuItem>("TunnelHelpMenuItem")!.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        // Running the pending dispatcher jobs lets the dialog appear in OwnedWindows before
        // Assert.Single inspects that list.
        Dispatcher.UIThread.RunJobs();
        return Assert.Single(window.OwnedWindows.OfType<TunnelHelpDialog>());
    }

    private static void AssertClosed(MainWindow window)
    {
        Dispatcher.UIThread.RunJobs();
        Assert.Empty(window.OwnedWindows);
    }

    [AvaloniaFact]
    public void Help_entry_opens_tunnel_help_which_closes_with_escape_enter_and_its_buttons()
    {
        var window = TestApp.Current.CreateMainWindow();
        window.Show();
        Assert.NotNull(window.GetVisualDescendants().OfType<StatusBarView>().SingleOrDefault());

        OpenTunnelHelp(window).KeyPressQwerty(PhysicalKey.Escape, RawInputModifiers.None);
        AssertClosed(window);

        OpenTunnelHelp(window).KeyPressQwerty(PhysicalKey.Enter, RawInputModifiers.None);
        AssertClosed(window);

        // Index 0 and then index 1 press each of the two buttons in turn, and the dialog is
        // reopened for each press.
        for (var i = 0; i < 2; i++)
        {
            var buttons = OpenTunnelHelp(window).GetVisualDescendants().OfType<Button>().ToList();
            Assert.Equal(2, buttons.Count);
            buttons[i].RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            AssertClosed(window);
        }
    }
}
