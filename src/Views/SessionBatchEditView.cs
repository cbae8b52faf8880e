/*
 * Code-behind for a dialog that edits a batch of sessions through a SessionBatchEditViewModel set
 * as its DataContext. It applies dialog chrome and hooks open and close handlers. Closing is
 * refused while the view model is busy, Escape asks to close, and the header drags the window.
 * Buttons toggle password visibility and write a picked key file path into the view model.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ReactiveUI;
using System;
using VelaShell.Behaviors;
using VelaShell.Controls;
using VelaShell.Controls.Controls;
using VelaShell.Core.Models;
using VelaShell.Localization;
using VelaShell.Services;
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class SessionBatchEditView : Window
{
    public SessionBatchEditView()
    {
        InitializeComponent();
        WindowChrome.Apply(this, WindowChromeKind.Dialog);
        Opened += OnOpened;
        Closing += OnClosing;
    }

    private void OnClosing(object? sender, WindowClosingEventArgs e)
    {
        // Cancelling here keeps the window open while the view model reports work in progress.
        if (DataContext is SessionBatchEditViewModel vm && vm.IsBusy)
            e.Cancel = true;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            this.PostClose();
            // Marking Escape handled keeps it from reaching the base handler.
            e.Handled = true;
            return;
        }

        base.OnKeyDown(e);
    }

    private void Header_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only a left-button press starts a window move.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            WindowMoveDrag.BeginWindowMoveDrag(this, e);
    }

    private void TogglePassword_Click(object? sender, RoutedEventArgs e)
    {
        if (DataContext is SessionBatchEditViewModel vm)
            vm.ShowPassword = !vm.ShowPassword;
    }

    private void BrowseKeyFile_Click(object? sender, RoutedEventArgs e)
    {
        // The picker is awaited inside FireAndForget, so the click handler returns at once.
        FireAndForget.Run(async () =>
        {
            if (DataContext is not SessionBatchEditViewModel vm) return;
            var path = await FilePickerHelper.OpenFileAsync(this, Localizer.S("BrowseKeyFile"));
            // A blank or cancelled pick leaves the current key path unchanged.
            if (!string.IsNullOrWhiteSpace(path))
                vm.PrivateKeyPath = path;
        }, nameof(BrowseKeyFile_Click));
    }
}
