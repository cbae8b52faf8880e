/*
 * Headless UI tests for the docking workspace, driven through each tab's context menu. OpenFour
 * opens four placeholder documents in the main window's workspace. The tests then check how
 * pinning limits the close commands, and how splitting, maximizing, tab placement and multi-row
 * tabs change both the workspace model and the visual tree.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using VelaShell.Core.Resources;
using VelaShell.Docking;
using VelaShell.Docking.Controls;
using VelaShell.Docking.ViewModels;
using VelaShell.Views;

namespace VelaShell.Tests;

public class DockWorkspaceTests
{
    private static (MainWindow Window, DockWorkspace Workspace, List<PluginWorkspaceDocument> Tabs) OpenFour()
    {
        var window = Loopback.MainWindow();
        var workspace = window.ViewModel().Workspace;
        var tabs = Enumerable.Range(1, 4).Select(i => new PluginWorkspaceDocument { Title = "tab " + i }).ToList();
        tabs.ForEach(workspace.Open);
        // Runs queued UI work so the tab headers and their context menus exist before the tests
        // use them.
        Dispatcher.UIThread.RunJobs();
        return (window, workspace, tabs);
    }

    [AvaloniaFact]
    public void Close_commands_of_a_tab_close_the_others_the_left_the_right_and_all_but_pinned_tabs()
    {
        var (window, workspace, tabs) = OpenFour();

        // Pinning moves tab 4 to the front. Its header then shows exactly one visible button with
        // a tooltip.
        Loopback.TabMenu(window, tabs[3], "Dock_PinTab");
        Assert.Equal(tabs[3], workspace.Documents.First());
        Assert.True(Loopback.TabOf(window, tabs[3]).GetVisualDescendants().OfType<Button>().Where(b => b.IsVisible).Select(ToolTip.GetTip).Single() is not null);

        // The order is 4 (pinned), 1, 2, 3. Closing to the left of tab 2 removes only tab 1,
        // because pinned tabs are skipped, giving 4, 2, 3.
        Loopback.TabMenu(window, tabs[1], "Dock_CloseLeft");
        Assert.Equal([tabs[3], tabs[1], tabs[2]], workspace.Documents);
        // Closing to the right of tab 2 removes tab 3.
        Loopback.TabMenu(window, tabs[1], "Dock_CloseRight");
        Assert.Equal([tabs[3], tabs[1]], workspace.Documents);

        // Reopening tab 1 puts it after tab 2. Close others then removes tab 2 but keeps the
        // pinned tab 4.
        workspace.Open(tabs[0]);
        Loopback.TabMenu(window, tabs[0], "Dock_CloseOthers");
        Assert.Equal([tabs[3], tabs[0]], workspace.Documents);
        // Close all still keeps the pinned tab, so the tab must be unpinned before a plain close
        // can empty the workspace.
        Loopback.TabMenu(window, tabs[0], "Dock_CloseAll");
        Assert.Equal([tabs[3]], workspace.Documents);

        Loopback.TabMenu(window, tabs[3], "Dock_UnpinTab");
        Loopback.TabMenu(window, tabs[3], "Dock_Close");
        Assert.Empty(workspace.Documents);
    }

    [AvaloniaFact]
    public void Split_maximize_tab_position_and_multi_row_change_the_layout()
    {
        var (window, workspace, tabs) = OpenFour();
        var control = window.GetVisualDescendants().OfType<DockWorkspaceControl>().Single();

        // A horizontal split turns the root into a DockSplit with two panes, each drawn as its own
        // DockPanel.
        Loopback.TabMenu(window, tabs[1], "Dock_SplitHorizontal");
        Assert.Equal(2, workspace.Panes.Count());
        Assert.Equal(Avalonia.Layout.Orientation.Horizontal, Assert.IsType<DockSplit>(workspace.Root).Orientation);
        Assert.Equal(2, control.GetVisualDescendants().OfType<DockPanel>().Count());

        // Maximizing shows only the pane of tab 2 and keeps the tab's header bound to it. Toggling
        // again brings both panes back.
        Loopback.TabMenu(window, tabs[1], "Dock_ToggleMaximizePane");
        Assert.Single(control.GetVisualDescendants().OfType<DockPanel>());
        Assert.Equal(tabs[1], Loopback.TabOf(window, tabs[1]).DataContext);
        Loopback.TabMenu(window, tabs[1], "Dock_ToggleMaximizePane");
        Assert.Equal(2, control.GetVisualDescendants().OfType<DockPanel>().Count());

        // Closing the only tab of one side folds the split back into a single pane root.
        Loopback.TabMenu(window, tabs[1], "Dock_Close");
        Assert.IsType<DockPane>(workspace.Root);

        Loopback.TabMenu(window, tabs[0], "Dock_TabsLeft");
        // The tab strip is the DockPanel's first child, so its Dock value shows where the tabs are
        // placed.
        Assert.Equal(Dock.Left, DockPanel.GetDock(control.GetVisualDescendants().OfType<DockPanel>().Single().Children[0]));
        Loopback.TabMenu(window, tabs[0], "Dock_TabsRight");
        Assert.Equal(Dock.Right, DockPanel.GetDock(control.GetVisualDescendants().OfType<DockPanel>().Single().Children[0]));
        // Returns the tabs to the top so the multi-row check starts from the normal layout.
        Loopback.TabMenu(window, tabs[0], "Dock_TabsTop");

        // The asserts compare against the value read before toggling, since the setting may
        // already be on when the test starts. The toggle must update the stored setting, the
        // presence of a WrapPanel and the menu check mark.
        var multiRow = workspace.MultiRowTabs;
        Loopback.TabMenu(window, tabs[0], "Dock_MultiRowTabs");
        Assert.Equal(!multiRow, Loopback.Service<Services.ISettingsService>().Settings.MultiRowTabs);
        Assert.Equal(!multiRow, control.GetVisualDescendants().OfType<WrapPanel>().Any());
        Assert.Equal(!multiRow, Loopback.TabOf(window, tabs[0]).FindNameScope()!.Find<MenuItem>("MultiRowTabsMenuItem")!.IsChecked);
    }
}
