/*
 * Handles the session export dialog's window events: it focuses the first input once opened,
 * closes on Escape or Cancel, drags the window from its header, and passes passphrase toggling and
 * export to the SessionExportViewModel in DataContext.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using VelaShell.Services;
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class SessionExportView : Window
{
    public SessionExportView()
    {
        InitializeComponent();
        WindowChrome.Apply(this, WindowChromeKind.Dialog);
        Opened += OnOpened;
    }

    private void OnOpened(object? sender, EventArgs e)
        => FireAndForget.Run(() => this.FocusFirstInputAsync(), nameof(OnOpened));

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            this.PostClose(null);
            // Marking Escape handled and returning keeps it from reaching base.OnKeyDown.
            e.Handled = true;
            return;
        }

        base.OnKeyDown(e);
    }

    private void Header_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only a left-button press starts the drag.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            this.BeginWindowMoveDrag(e);
        }
    }

    private void Cancel_Click(object? sender, RoutedEventArgs e) => this.PostClose(null);

    private void TogglePassphrase_Click(object? sender, RoutedEventArgs e)
    {
        if (DataContext is SessionExportViewModel vm)
        {
            vm.ShowPassphrase = !vm.ShowPassphrase;
        }
    }

    private void Export_Click(object? sender, RoutedEventArgs e)
        => FireAndForget.Run(() => (DataContext as SessionExportViewModel)?.ExportAsync(), nameof(Export_Click));
}
