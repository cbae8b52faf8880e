/*
 * Runs quick commands end to end: adding commands to a fresh category, sending them to selected
 * terminals or to the current one, overriding a built-in command and restoring it from its
 * persisted backup, filtering the library by search text, toggling the side pane from settings,
 * and tracking a background job in the status bar. Add and Editor go through the settings view
 * model's snippet editor. The runner's library then shows what they add, as the FilteredGroups
 * lookup proves. The app state is shared across tests, so each test uses a unique category or
 * undoes what it changes.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI.Primitives;
using VelaShell.Core.Commands;
using VelaShell.Presentation.ViewModels;
using VelaShell.Services;
using VelaShell.ViewModels;

namespace VelaShell.Tests;

public class QuickCommandsTests
{
    /// <summary>
    /// The editor is fetched from the service provider on every read and is not cached in a field.
    /// </summary>
    private static QuickCommandEditorViewModel Editor => Loopback.Service<SettingsViewModel>().Snippets;

    private static QuickCommandViewModel Add(string category, string name, string text)
    {
        var editor = Editor;
        (editor.NewName, editor.NewCategory, editor.NewCommandText) = (name, category, text);
        // Execute returns an observable, and the save runs only once Subscribe is called.
        editor.SaveNewCommandCommand.Execute().Subscribe();
        return editor.Commands.Single(c => c.Name == name);
    }

    [AvaloniaFact]
    public void A_command_added_in_a_new_category_runs_in_two_selected_terminals_then_in_the_current_one_only()
    {
        var window = Loopback.MainWindow();
        // A six-character slice of a new GUID keeps the category unique across runs, so the Groups
        // check below sees exactly these two commands.
        var category = "mine-" + Guid.NewGuid().ToString("N")[..6];
        var uname = Add(category, "uname " + category, "uname -a");
        var echo = Add(category, "echo " + category, "echo cur-$((40+2))");
        Assert.Contains(Editor.Groups, g => g.Name == category && g.Commands.Count == 2);

        var first = Loopback.Connect(window, Loopback.Profile());
        var second = Loopback.Connect(window, Loopback.Profile());
        var runner = window.ViewModel().QuickCommands;
        Assert.Equal(2, runner.Targets.Count);
        // With both terminals targeted, one send must reach each terminal. The first terminal is
        // checked only after its tab is selected.
        runner.SelectAllTargetsCommand.Execute().Subscribe();
        Assert.Equal(2, runner.SelectedTargetCount);
        var shown = runner.Library.FilteredGroups.Single(g => g.Name == category).Commands;
        runner.SendCommand.Execute(shown.Single(c => c.Name == uname.Name)).Subscribe();
        Loopback.ReadUntil(window, second, "GNU/Linux");
        // Makes the first terminal document the current tab before waiting for its uname output.
        window.ViewModel().Workspace.Select(window.ViewModel().Workspace.Documents.OfType<Docking.TerminalDocument>().First());
        Loopback.ReadUntil(window, first, "GNU/Linux");

        // With no targets selected, the send goes only to the current terminal, which after the
        // switch above is the first one. The shell expands $((40+2)) to 42.
        runner.ClearTargetSelectionCommand.Execute().Subscribe();
        runner.SendCommand.Execute(shown.Single(c => c.Name == echo.Name)).Subscribe();
        Loopback.ReadUntil(window, first, "cur-42");
        window.ViewModel().Workspace.Select(window.ViewModel().Workspace.Documents.OfType<Docking.TerminalDocument>().Last());
        Dispatcher.UIThread.RunJobs();
        // The pause gives stray output time to reach the second terminal. ReadUntil there waits on
        // the earlier uname text, which has already arrived, and the returned text must not
        // contain cur-42.
        Thread.Sleep(300);
        Assert.DoesNotContain("cur-42", Loopback.ReadUntil(window, second, "GNU/Linux"));
    }

    [AvaloniaFact]
    public void An_overridden_built_in_command_keeps_its_backup_across_a_restart_and_unchecking_restores_it()
    {
        var editor = Editor;
        // The built-in Disk command starts as df -h, as the backup assertion below shows. Saving
        // an edit with the override flag set keeps that original as the backup.
        editor.EditingCommand = editor.Commands.Single(c => c.IsDefault && c.Name == "Disk");
        editor.NewCommandText = "df -hT";
        editor.EditingCommand!.IsBuiltInOverride = true;
        editor.SaveEditCommand.Execute().Subscribe();
        Assert.True(editor.HasBuiltInChanges);
        // A successful save clears the editor's input fields.
        Assert.Equal(("", ""), (editor.NewName, editor.NewCommandText));

        // A new store reading the same JSON file shows what survives a restart: exactly one
        // override that holds both the original and the replacement text.
        var restarted = new QuickCommandStore(AppPaths.FileIn("quick-commands.json"));
        var saved = Assert.Single(restarted.Load().BuiltInOverrides);
        Assert.Equal(("df -h", "df -hT"), (saved.Backup.CommandText, saved.Replacement.CommandText));
        Assert.Equal("df -hT", QuickCommandGroupViewModel.From(restarted)[0].Commands.Single(c => c.Name == "Disk").CommandText);

        editor.EditingCommand = editor.Commands.Single(c => c.IsDefault && c.Name == "Disk");
        Assert.True(editor.EditingCommand!.IsBuiltInOverride);
        // Clearing the flag and saving drops the override, so HasBuiltInChanges turns false and
        // Disk shows its backup text again.
        editor.EditingCommand.IsBuiltInOverride = false;
        editor.SaveEditCommand.Execute().Subscribe();
        Assert.False(editor.HasBuiltInChanges);
        Assert.Equal("df -h", editor.Commands.Single(c => c.IsDefault && c.Name == "Disk").CommandText);

        editor.EditingCommand = editor.Commands.Single(c => c.IsDefault && c.Name == "Top");
        // Cancelling clears the input fields in the same way a save does.
        editor.CancelEditCommand.Execute().Subscribe();
        Assert.Equal(("", ""), (editor.NewName, editor.NewCommandText));
        editor.EditingCommand = editor.Commands.Single(c => c.IsDefault && c.Name == "Top");
        // Saving a new command into the built-in category is refused and reported through
        // ErrorMessage.
        editor.NewCategory = QuickCommandStore.BuiltInCategory;
        editor.SaveNewCommandCommand.Execute().Subscribe();
        Assert.NotNull(editor.ErrorMessage);
    }

    [AvaloniaFact]
    public void Search_leaves_out_groups_without_a_match_and_the_options_page_hides_the_panel()
    {
        var window = Loopback.MainWindow();
        var library = window.ViewModel().QuickCommands.Library;
        // A query that matches nothing leaves no groups at all, not empty groups.
        library.SearchText = "no-command-has-this";
        Assert.Empty(library.FilteredGroups);
        library.SearchText = "df -h";
        // The search also matches command text, so df -h finds Disk alone, inside a single group.
        Assert.Equal("Disk", Assert.Single(Assert.Single(library.FilteredGroups).Commands).Name);
        // The search is cleared so that later use of the shared library sees every group.
        library.SearchText = "";

        Loopback.Connect(window, Loopback.Profile());
        var pane = window.FindControl<Border>("QuickCommandsPane")!;
        Assert.True(pane.IsVisible);
        var settings = window.OpenSettings("Settings_Options");
        Dispatcher.UIThread.RunJobs();
        // The checkbox is found by its exact label text, so changing that label breaks this
        // lookup.
        var toggle = settings.Page!.GetVisualDescendants().OfType<CheckBox>().First(c => (string?)c.Content == "显示终端右侧指令操作栏");
        toggle.IsChecked = false;
        // Pane visibility follows the checkbox at once, with no dispatcher run in between.
        Assert.False(pane.IsVisible);
        toggle.IsChecked = true;
        Assert.True(pane.IsVisible);
        settings.Close();
    }

    [AvaloniaFact]
    public void The_status_bar_lists_a_background_job_with_its_progress_until_it_ends()
    {
        var window = Loopback.MainWindow();
        var statusBar = window.ViewModel().StatusBar;
        var job = new BackgroundActivityItem("upload") { Percent = 40 };
        // Track returns a handle, and disposing that handle removes the job from the status bar.
        var tracked = statusBar.Track(job);
        Dispatcher.UIThread.RunJobs();
        Assert.True(statusBar.HasBackgroundActivities);
        Assert.Equal(("upload", 40.0), (statusBar.BackgroundActivityText, statusBar.BackgroundProgress));
        // The progress is read live from the tracked item, so the new Percent shows without
        // another RunJobs.
        job.Percent = 90;
        Assert.Equal(90.0, statusBar.BackgroundProgress);
        tracked.Dispose();
        Dispatcher.UIThread.RunJobs();
        Assert.False(statusBar.HasBackgroundActivities);
    }
}
