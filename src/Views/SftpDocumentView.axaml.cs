/*
 * Connects the view model's dialog callbacks to window-showing methods whenever the DataContext
 * becomes an SftpDocumentViewModel, so the view model can ask for UI without holding controls. A
 * click handler builds the bookmark flyout from the view model's current bookmarks and routes each
 * entry's apply, edit and delete actions back to the view model. The bookmark manager and sync
 * windows open as non-modal windows owned by the hosting Window. If one is already open for the
 * same view model, it is restored and activated instead of being opened again.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using VelaShell.Core.Resources;
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class SftpDocumentView : UserControl
{
    public SftpDocumentView()
    {
        InitializeComponent();
        // Runs on every DataContext change so a replacement view model also gets the callbacks.
        // Contexts of other types are skipped, and nothing is cleared on the previous view model.
        DataContextChanged += (_, _) =>
        {
            if (DataContext is not SftpDocumentViewModel vm) return;
            vm.ShowSyncWindow = ShowSyncWindowAsync;
            vm.EditBookmarkDialog = EditBookmarkAsync;
            vm.ShowBookmarkManager = ShowBookmarkManagerAsync;
            vm.ConfirmBookmarkDelete = ConfirmBookmarkDeleteAsync;
        };
    }

    /// <summary>
    /// The flyout is rebuilt on each click, so it always shows the bookmarks present at that
    /// moment.
    /// </summary>
    private void OnBookmarkListClick(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not SftpDocumentViewModel vm || sender is not Control anchor) return;

        var menu = new MenuFlyout();
        if (vm.Bookmarks.Count == 0)
        {
            menu.Items.Add(new MenuItem
            {
                Header = Strings.Get("Bookmark_NoItems"),
                IsEnabled = false
            });
        }
        else
        {
            // Iterates a copy of the list. Each bookmark adds apply, edit and delete items plus a
            // separator. With two bookmarks that makes 8 items, 7 after trimming, then 9 with the
            // manage section.
            foreach (var bookmark in vm.Bookmarks.ToArray())
            {
                var item = new MenuItem
                {
                    Header = Strings.Format("Bookmark_MenuEntry", bookmark.Name, bookmark.LocalPath, bookmark.RemotePath)
                };
                // The handler's task is not awaited, so the flyout closes while the view model
                // works.
                item.Click += (_, _) => vm.ApplyBookmarkAsync(bookmark);
                menu.Items.Add(item);

                item = new MenuItem
                {
                    Header = Strings.Format("Bookmark_EditMenu", bookmark.Name)
                };
                item.Click += (_, _) => vm.EditBookmarkAsync(bookmark);
                menu.Items.Add(item);

                item = new MenuItem
                {
                    Header = Strings.Format("Bookmark_DeleteMenu", bookmark.Name)
                };
                item.Click += (_, _) => vm.DeleteBookmarkAsync(bookmark);
                menu.Items.Add(item);

                menu.Items.Add(new Separator());
            }

            // Drops the trailing separator so it does not double up with the one added before the
            // manage entry.
            if (menu.Items[^1] is Separator) menu.Items.RemoveAt(menu.Items.Count - 1);
        }

        menu.Items.Add(new Separator());
        var manage = new MenuItem
        {
            Header = Strings.Get("Bookmark_Manage")
        };
        // Discards the returned task and falls back to a completed task when the callback is
        // unset.
        manage.Click += (_, _) => { _ = vm.ShowBookmarkManager?.Invoke() ?? Task.CompletedTask; };
        menu.Items.Add(manage);

        menu.ShowAt(anchor);
    }

    private Task ShowBookmarkManagerAsync()
    {
        if (DataContext is not SftpDocumentViewModel vm ||
            TopLevel.GetTopLevel(this) is not Window owner)
            return Task.CompletedTask;

        // Matches by view-model reference, so each owner holds at most one manager window per
        // document view model.
        var existing = owner.OwnedWindows.FirstOrDefault(window =>
            window is DirectoryBookmarksWindow && window.DataContext == vm);
        if (existing is not null)
        {
            // A minimized window is restored first so that activating it brings it into view.
            if (existing.WindowState == WindowState.Minimized) existing.WindowState = WindowState.Normal;
            existing.Activate();
            return Task.CompletedTask;
        }

        var window = new DirectoryBookmarksWindow
        {
            DataContext = vm
        };
        CloseWithTab(vm, window);
        window.Show(owner);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds a new bookmark rather than changing the initial one and keeps its Id. An empty Guid
    /// Id selects the add title instead of the edit title.
    /// </summary>
    private async Task<Core.Models.RemoteDirectoryBookmark?> EditBookmarkAsync(
        Core.Models.RemoteDirectoryBookmark initial)
    {
        if (TopLevel.GetTopLevel(this) is not Window owner) return null;

        var nameBox = new TextBox { Text = initial.Name };
        var localBox = new TextBox { Text = initial.LocalPath };
        var remoteBox = new TextBox { Text = initial.RemotePath };
        var form = new StackPanel { Spacing = 6 };
        AddEditorField(form, "Bookmark_Name", nameBox);
        AddEditorField(form, "Bookmark_LocalPath", localBox);
        AddEditorField(form, "Bookmark_RemotePath", remoteBox);

        var confirmed = await MessageDialog.ShowCustomAsync(
            owner,
            Strings.Get(initial.Id == Guid.Empty ? "Bookmark_AddTitle" : "Bookmark_EditTitle"),
            form,
            Strings.Get("Save"),
            Strings.Get("Cancel"),
            customIsPrimary: true);
        // Cancel, like a missing hosting Window, yields null, so the caller cannot tell these two
        // cases apart.
        if (!confirmed) return null;

        // Null TextBox text becomes an empty string, so none of the returned path fields is null.
        return new Core.Models.RemoteDirectoryBookmark
        {
            Id = initial.Id,
            Name = nameBox.Text ?? string.Empty,
            LocalPath = localBox.Text ?? string.Empty,
            RemotePath = remoteBox.Text ?? string.Empty
        };
    }

    /// <summary>
    /// Adds a dimmed label directly above its field, so the order of calls sets the order of the
    /// form.
    /// </summary>
    private static void AddEditorField(StackPanel form, string labelKey, TextBox field)
    {
        form.Children.Add(new TextBlock
        {
            Text = Strings.Get(labelKey),
            Classes = { "dim" }
        });
        form.Children.Add(field);
    }

    private Task<bool> ConfirmBookmarkDeleteAsync(string name)
    {
        // Without a hosting Window, this returns false, which the caller treats the same as a
        // declined delete.
        if (TopLevel.GetTopLevel(this) is not Window owner) return Task.FromResult(false);
        return MessageDialog.ConfirmAsync(
            owner,
            Strings.Get("Bookmark_DeleteTitle"),
            Strings.Format("Bookmark_DeleteMessage", name),
            Strings.Get("Delete"),
            Strings.Get("Cancel"),
            MessageDialogKind.Warning,
            destructive: true);
    }

    private Task ShowSyncWindowAsync(DirectorySyncViewModel sync)
    {
        if (TopLevel.GetTopLevel(this) is not Window owner) return Task.CompletedTask;
        // Finds an open window by its sync view model, not the document's, so separate sync
        // sessions can each have their own window.
        var existing = owner.OwnedWindows.OfType<DirectorySyncWindow>()
            .FirstOrDefault(w => w.DataContext == sync);
        if (existing is not null)
        {
            if (existing.WindowState == WindowState.Minimized) existing.WindowState = WindowState.Normal;
            existing.Activate();
            return Task.CompletedTask;
        }

        var window = new DirectorySyncWindow { DataContext = sync };
        // CloseWithTab is only called when the current DataContext is the document view model;
        // otherwise the window is shown without it.
        if (DataContext is SftpDocumentViewModel vm) CloseWithTab(vm, window);
        window.Show(owner);
        return Task.CompletedTask;
    }
}
