/*
 * Supplies SftpDocumentViewModel with UI callbacks when the view gets it as DataContext. The
 * callbacks open a file in the system's default app, show a downloaded copy in a plain-text editor
 * window, and ask what to do when a transfer target exists. CloseWithTab ties a window's lifetime
 * to its tab.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Platform.Storage;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class SftpDocumentView
{
    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is not SftpDocumentViewModel vm)
            return;
        // The callbacks are assigned again on each change to a SftpDocumentViewModel, so they
        // always point at this view.
        vm.OpenWithSystem = OpenWithSystemAsync;
        vm.ShowViewer = ShowViewerAsync;
        vm.AskConflict = name => AskConflictAsync(this, name);
    }

    /// <summary>Closes a window that the tab opened when the tab closes.</summary>
    internal static void CloseWithTab(Docking.SftpDocumentBase tab, Window window)
    {
        // Closing the tab closes the window; the handler is removed when the window closes, so the
        // tab holds no reference to a closed window.
        tab.Closed += window.Close;
        window.Closed += (_, _) => tab.Closed -= window.Close;
    }

    private async Task OpenWithSystemAsync(string path)
    {
        // When there is no top level or the path does not resolve to a file, nothing opens.
        if (TopLevel.GetTopLevel(this) is { } top && await top.StorageProvider.TryGetFileFromPathAsync(path) is { } file)
            await top.Launcher.LaunchFileAsync(file);
    }

    /// <summary>The built-in view: the downloaded copy as text; Save writes the copy, which auto-upload sends back.</summary>
    private Task ShowViewerAsync(string path)
    {
        // The whole file is read at once and on the calling thread.
        var text = new TextBox { Name = "ViewerText", Text = File.ReadAllText(path), AcceptsReturn = true, FontFamily = new Avalonia.Media.FontFamily("DejaVu Sans Mono, monospace") };
        var save = new Button { Name = "ViewerSave", Content = Strings.Get("Save"), HorizontalAlignment = HorizontalAlignment.Right, Classes = { "dlg-primary" } };
        // Save overwrites the same local copy; a null text is written as an empty file.
        save.Click += (_, _) => File.WriteAllText(path, text.Text ?? "");
        var window = new Window
        {
            Title = Path.GetFileName(path),
            Width = 720,
            Height = 520,
            Content = new DockPanel { Margin = new Avalonia.Thickness(8), Children = { save, text } }
        };
        // The save button docks at the bottom, and the text box, as the last child, fills the
        // rest.
        DockPanel.SetDock(save, Dock.Bottom);
        // The window is not modal, and the task is complete at once rather than when the window
        // closes.
        if (TopLevel.GetTopLevel(this) is Window owner)
            window.Show(owner);
        else
            window.Show();
        return Task.CompletedTask;
    }

    internal static async Task<FileExistsAction> AskConflictAsync(Control view, string name)
    {
        // Without an owning window the transfer skips the file and asks nothing.
        if (TopLevel.GetTopLevel(view) is not Window owner)
            return FileExistsAction.Skip;
        var choice = new ComboBox
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            ItemsSource = new[] { Strings.Get("SetTransfer_ConflictOverwrite"), Strings.Get("Rename") },
            SelectedIndex = 0
        };
        var content = new StackPanel { Spacing = 8, Children = { new TextBlock { Text = Strings.Format("Transfer_ExistsPrompt", name), TextWrapping = Avalonia.Media.TextWrapping.Wrap }, choice } };
        // The primary button returns Rename for index 1 and Overwrite for index 0; the second
        // button or closing the dialog returns Skip.
        return await MessageDialog.ShowCustomAsync(owner, Strings.Get("SetTransfer_FileExists"), content, Strings.Get("Transfer_Continue"), Strings.Get("SetTransfer_ConflictSkip"), customIsPrimary: true)
            ? choice.SelectedIndex == 1 ? FileExistsAction.Rename : FileExistsAction.Overwrite
            : FileExistsAction.Skip;
    }
}
