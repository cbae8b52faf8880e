/*
 * A tool window that lists an SFTP document view model's directory bookmarks and lets the user
 * add, edit, delete or apply one, or double-tap to navigate to the selected one. It takes the view
 * model from DataContext and subscribes to PropertyChanged so an empty-state text follows
 * HasBookmarks. It unsubscribes when the window closes. Each click handler hands its async work to
 * FireAndForget.Run, using its own name as the call site. Navigating to a bookmark is followed by
 * PostClose.
 */
using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using VelaShell.Services;
using VelaShell.ViewModels;

namespace VelaShell.Views;

/// <summary>
/// 目录书签管理窗口，支持添加/编辑/删除与双击切换。
/// </summary>
public partial class DirectoryBookmarksWindow : Window
{
    /// <summary>
    /// The view model currently subscribed to; Bind keeps at most one subscription at a time.
    /// </summary>
    private SftpDocumentViewModel? _viewModel;

    public DirectoryBookmarksWindow()
    {
        InitializeComponent();
        WindowChrome.Apply(this, WindowChromeKind.Tool);
        // Any DataContext that isn't an SftpDocumentViewModel binds null, which hides the empty
        // text.
        DataContextChanged += (_, _) => Bind(DataContext as SftpDocumentViewModel);
        // Binding null on close removes the handler, so the view model no longer calls into this
        // window.
        Closed += (_, _) => Bind(null);
    }

    private void Bind(SftpDocumentViewModel? viewModel)
    {
        // Detaching the previous view model first means a rebind never leaves two handlers
        // attached.
        if (_viewModel is not null)
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        _viewModel = viewModel;
        if (_viewModel is not null)
        {
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        UpdateEmptyState();
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // A null property name means all properties changed, so it also refreshes the empty state.
        if (e.PropertyName is nameof(SftpDocumentViewModel.HasBookmarks) or null)
        {
            UpdateEmptyState();
        }
    }

    private void UpdateEmptyState()
    {
        // The empty text shows only when a view model is bound and it has no bookmarks.
        EmptyText.IsVisible = _viewModel is not null && !_viewModel.HasBookmarks;
    }

    private void OnAddClick(object? sender, RoutedEventArgs e)
        => FireAndForget.Run(OnAddClickAsync, callSite: nameof(OnAddClick));

    private async Task OnAddClickAsync()
    {
        if (_viewModel is null)
        {
            return;
        }

        await _viewModel.AddBookmarkAsync();
    }

    private void OnApplyClick(object? sender, RoutedEventArgs e)
        => FireAndForget.Run(() => ApplyAsync(sender), callSite: nameof(OnApplyClick));

    private async Task ApplyAsync(object? sender)
    {
        if (_viewModel is null)
        {
            return;
        }

        // Row buttons carry their bookmark as DataContext; any other sender is ignored.
        if (sender is not Button { DataContext: DirectoryBookmarkViewModel item })
        {
            return;
        }

        await _viewModel.NavigateToBookmarkAsync(item);
        // PostClose runs only after navigation completes; if navigation throws, it is never
        // reached.
        this.PostClose();
    }

    private void OnEditClick(object? sender, RoutedEventArgs e)
        => FireAndForget.Run(() => EditAsync(sender), callSite: nameof(OnEditClick));

    private async Task EditAsync(object? sender)
    {
        if (_viewModel is null)
        {
            return;
        }

        if (sender is not Button { DataContext: DirectoryBookmarkViewModel item })
        {
            return;
        }

        await _viewModel.EditBookmarkAsync(item);
    }

    private void OnDeleteClick(object? sender, RoutedEventArgs e)
        => FireAndForget.Run(() => DeleteAsync(sender), callSite: nameof(OnDeleteClick));

    private async Task DeleteAsync(object? sender)
    {
        if (_viewModel is null)
        {
            return;
        }

        if (sender is not Button { DataContext: DirectoryBookmarkViewModel item })
        {
            return;
        }

        await _viewModel.DeleteBookmarkAsync(item);
    }

    private void OnBookmarkDoubleTapped(object? sender, TappedEventArgs e)
        => FireAndForget.Run(NavigateAsync, callSite: nameof(OnBookmarkDoubleTapped));

    private async Task NavigateAsync()
    {
        // A double-tap acts on SelectedBookmark rather than on the tapped element, and does
        // nothing when no bookmark is selected.
        if (_viewModel?.SelectedBookmark is null)
        {
            return;
        }

        await _viewModel.NavigateToBookmarkAsync(_viewModel.SelectedBookmark);
        this.PostClose();
    }

    private void OnCloseClick(object? sender, RoutedEventArgs e)
    {
        this.PostClose();
    }

    private void OnTitleBarPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only left-button presses start a window move drag.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            WindowMoveDrag.BeginWindowMoveDrag(this, e);
        }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            this.PostClose();
            // Marking Escape handled keeps it from reaching the base key handling.
            e.Handled = true;
            return;
        }

        base.OnKeyDown(e);
    }
}
