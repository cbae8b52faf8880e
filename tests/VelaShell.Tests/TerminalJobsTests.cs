/*
 * Tests terminal features against connected sessions: input shared across a sync channel, the
 * status bar's encoding and resource monitor, and connection diagnostics run from the session
 * list. Terminals come from Loopback.Connect and are driven by typing and reading their screens.
 * Status bar commands are cast to ICommand so that they can be executed with a parameter or
 * checked with CanExecute.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using VelaShell.Core.Data;
using VelaShell.Core.Resources;
using VelaShell.Docking;
using VelaShell.Docking.Controls;
using VelaShell.ViewModels;
using VelaShell.Views;

namespace VelaShell.Tests;

public class TerminalJobsTests
{
    [AvaloniaFact]
    public void Input_typed_into_one_terminal_of_a_sync_channel_reaches_every_terminal_of_it()
    {
        var window = Loopback.MainWindow();
        var first = Loopback.Connect(window, Loopback.Profile());
        var second = Loopback.Connect(window, Loopback.Profile());
        var documents = window.ViewModel().Workspace.Documents.OfType<TerminalDocument>().ToList();
        window.ViewModel().Workspace.Split(documents[1], Avalonia.Layout.Orientation.Horizontal);
        Loopback.TabMenu(window, documents[0], "SyncInput_JoinChannelA");
        // Both tabs join channel A through their tab menus, and the second terminal then shows the
        // channel label "A".
        Loopback.TabMenu(window, documents[1], "SyncInput_JoinChannelA");
        Assert.Equal("A", second.SyncChannelLabel);

        // Shell arithmetic makes the output "sync-42" differ from the typed text, so finding it on
        // a screen means the command actually ran there.
        Loopback.Type(first, "echo sync-$((6*7))\n");
        Loopback.ReadUntil(window, first, "sync-42");
        Loopback.ReadUntil(window, second, "sync-42");

        // After the second terminal leaves all channels, input typed into either terminal must
        // stay in that terminal only.
        Loopback.TabMenu(window, documents[1], "SyncInput_LeaveAll");
        Assert.False(second.IsInSyncChannel);
        Loopback.Type(first, "echo solo-$((5*5))\n");
        Loopback.ReadUntil(window, first, "solo-25");
        Loopback.Type(second, "echo second-$((2*2))\n");
        Assert.DoesNotContain("solo-25", Loopback.ReadUntil(window, second, "second-4"));
        Assert.DoesNotContain("second-4", Loopback.Screen(window, first));
    }

    [AvaloniaFact]
    public void The_status_bar_encoding_decodes_what_the_active_terminal_prints()
    {
        var window = Loopback.MainWindow();
        var terminal = Loopback.Connect(window, Loopback.Profile());
        ((System.Windows.Input.ICommand)window.ViewModel().StatusBar.ChangeEncodingCommand).Execute("GBK");
        Loopback.WaitUntil(() => terminal.EncodingName == "GBK");

        // The octal escapes make the shell print raw bytes. These match the expected text only
        // when the terminal decodes them with GBK.
        Loopback.Type(terminal, "printf '\\304\\343\\272\\303\\n'\n");
        Loopback.ReadUntil(window, terminal, "你好");
    }

    [AvaloniaFact]
    public void The_status_bar_monitor_shows_cpu_memory_disks_and_system_of_the_active_terminal()
    {
        var window = Loopback.MainWindow();
        var statusBar = window.ViewModel().StatusBar;
        // The monitor toggle cannot run before any terminal is connected.
        Assert.False(((System.Windows.Input.ICommand)statusBar.ToggleMonitorCommand).CanExecute(null));
        var monitor = Loopback.Connect(window, Loopback.Profile()).ResourceMonitor!;
        Loopback.WaitUntil(() => ((System.Windows.Input.ICommand)statusBar.ToggleMonitorCommand).CanExecute(null));
        ((System.Windows.Input.ICommand)statusBar.ToggleMonitorCommand).Execute(null);
        // The wait ends only once the monitor view for this terminal's monitor is shown and the
        // monitor reports IsAvailable.
        Loopback.WaitUntil(() => window.GetVisualDescendants().OfType<ResourceMonitorView>().Any(v => v.DataContext == monitor) && monitor.IsAvailable);

        // A positive RAM percentage up to 100 shows that real figures were read.
        Assert.InRange(monitor.RamPercent, 0.1, 100);
        Assert.NotEmpty(monitor.Disks);
        Assert.NotEmpty(monitor.KernelVersion);
        Assert.Contains("CPU", monitor.CpuLabel);
        ((System.Windows.Input.ICommand)statusBar.ToggleMonitorCommand).Execute(null);
        Loopback.WaitUntil(() => !window.GetVisualDescendants().OfType<ResourceMonitorView>().Any());
    }

    [AvaloniaFact]
    public void Diagnostics_from_the_session_list_pass_on_the_server_and_fail_at_tcp_on_a_closed_port()
    {
        var window = Loopback.MainWindow();
        var good = Loopback.Profile();
        var closed = Loopback.Profile();
        closed.Name = "closed";
        // A free port with nothing listening, so the TCP step must fail.
        closed.Port = HostKeyAndAuthTests.FreePort();
        Loopback.Service<ISessionRepository>().Save([good, closed]);

        ConnectionDiagnosticsViewModel Diagnose(Core.Models.SessionProfile profile)
        {
            var sidebar = window.ViewModel().Sidebar;
            sidebar.SelectedSessions.Clear();
            sidebar.SelectedSessions.Add(sidebar.Sessions.Single(s => s.Id == profile.Id));
            // Raises Click on the menu item directly, for the session selected just before.
            window.FindControl<MenuItem>("DiagnoseMenuItem")!.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            var view = window.OwnedWindows.OfType<ConnectionDiagnosticsView>().Last();
            var vm = (ConnectionDiagnosticsViewModel)view.DataContext!;
            // CanExport is used as the sign that the diagnostic run has ended.
            Loopback.WaitUntil(() => vm.CanExport);
            view.Close();
            return vm;
        }

        Assert.True(Diagnose(good).AllPassed);
        var failed = Diagnose(closed);
        Assert.True(failed.HasIssue);
        // Only the first step passes. The second, the TCP step, is marked failed, and the steps
        // after it are not OK either.
        Assert.Equal([true, false, false, false], failed.Steps.Select(s => s.IsOk));
        Assert.True(failed.Steps[1].IsFailed);
        Assert.Equal(2, failed.Suggestions.Count);
        // The report must name the failed step.
        Assert.Contains(failed.Steps[1].Title, failed.BuildReport());
        // The two profiles are deleted so they do not remain in the session list for later tests.
        Loopback.Service<ISessionRepository>().Delete([good.Id, closed.Id]);
    }
}
