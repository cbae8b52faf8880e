/*
 * Code-behind for one file pane. It copies the list's selection into the view model and switches
 * between row and tile layouts when the view model's tile flag changes. Double-taps, Enter in the
 * path box and the delete button become view model navigation, file opening or deletion, all run
 * fire-and-forget so the UI handler returns at once.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using VelaShell.Core.Resources;
using VelaShell.Services;
using VelaShell.Services.Sftp;
using VelaShell.ViewModels;

namespace VelaShell.Views;

/// <summary>A file pane's list, in list or tile layout, with its toolbar; typing a name selects the first that starts with it.</summary>
public partial class FileBrowserView : UserControl
{
    /// <summary>
    /// Holds the row template from the markup so the list can switch back to it after the tile
    /// template has been shown.
    /// </summary>
    private readonly IDataTemplate? _rowTemplate;

    public FileBrowserView()
    {
        InitializeComponent();
        _rowTemplate = EntryList.ItemTemplate;
        // Type-ahead matches items by file name, and every list item is cast to FileEntry for
        // this.
        TypeAheadSelection.Attach(EntryList, this, item => ((FileEntry)item).Name);
        // Subscribes to each new view model, so that toggling its tile flag switches the list's
        // layout.
        DataContextChanged += (_, _) =>
        {
            if (DataContext is FileListViewModel vm)
                vm.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == nameof(FileListViewModel.IsTileView))
                        ShowLayout(vm);
                };
        };
        // ItemsPanelRoot can be null before any containers exist, and ShowLayout then changes only
        // the template. Running it again here sizes the panel once containers are realized.
        EntryList.ContainerPrepared += (_, _) =>
        {
            if (DataContext is FileListViewModel vm)
                ShowLayout(vm);
        };
    }

    private FileListViewModel? ViewModel => DataContext as FileListViewModel;

    private void ShowLayout(FileListViewModel vm)
    {
        // Tiles get a fixed size of 160 by 48. Rows get a NaN item width and a height of 26. Other
        // panel types keep their own sizes.
        if (EntryList.ItemsPanelRoot is VirtualizingTilePanel panel)
            (panel.ItemWidth, panel.ItemHeight) = vm.IsTileView ? (160, 48) : (double.NaN, 26);
        EntryList.ItemTemplate = vm.IsTileView ? (IDataTemplate)Resources["TileTemplate"]! : _rowTemplate;
    }

    private void EntryList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (ViewModel is not { } vm)
            return;
        // The view model's collection is rebuilt from scratch on every change so it matches the
        // list exactly. A null SelectedItems leaves it empty.
        vm.SelectedEntries.Clear();
        foreach (var entry in EntryList.SelectedItems?.OfType<FileEntry>() ?? [])
            vm.SelectedEntries.Add(entry);
    }

    private void EntryList_DoubleTapped(object? sender, TappedEventArgs e)
    {
        if (ViewModel is not { } vm || EntryList.SelectedItem is not FileEntry entry)
            return;
        // Directories navigate to their full path. Files go to the view model's OpenFile callback,
        // and nothing happens when that callback is not set.
        if (entry.IsDirectory)
            FireAndForget.Run(() => vm.NavigateAsync(entry.FullPath), nameof(EntryList_DoubleTapped));
        else if (vm.OpenFile is { } open)
            FireAndForget.Run(() => open(entry), nameof(EntryList_DoubleTapped));
    }

    private void PathBox_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter && ViewModel is { } vm)
        {
            e.Handled = true;
            FireAndForget.Run(() => vm.NavigateAsync(vm.PathText.Trim()), nameof(PathBox_KeyDown));
        }
    }

    private void Delete_Click(object? sender, RoutedEventArgs e) =>
        FireAndForget.Run(async () =>
        {
            // Does nothing when the selection is empty or the view is not hosted in a Window,
            // because the confirmation dialog needs an owner.
            if (ViewModel is not { SelectedEntries.Count: > 0 } vm || TopLevel.GetTopLevel(this) is not Window owner)
                return;
            // The selection is copied before the awaited dialog, so the entries deleted are
            // exactly the ones listed in the confirmation even if the selection changes while it
            // is open.
            var entries = vm.SelectedEntries.ToList();
            if (await MessageDialog.ConfirmAsync(owner, Strings.Get("Delete"), Strings.Format("Sftp_DeleteConfirm", string.Join(", ", entries.Select(x => x.Name))),
                    Strings.Get("Delete"), Strings.Get("Cancel"), MessageDialogKind.Warning, destructive: true))
                await vm.DeleteAsync(entries);
        }, nameof(Delete_Click));
}
