/*
 * Dialog window that runs its view model's diagnostics command once it opens, can be dragged by
 * its header, and closes on Escape or the close button; the export button starts ExportReportAsync
 * without awaiting it.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Media;
using ReactiveUI.Primitives;
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class ConnectionDiagnosticsView : Window
{
    public ConnectionDiagnosticsView()
    {
        InitializeComponent();
        WindowChrome.Apply(this, WindowChromeKind.Dialog);
        Opened += OnOpened;
    }

    private void OnOpened(object? sender, EventArgs e)
    {
        // The command runs only if the view model is already the DataContext when the window
        // opens.
        if (DataContext is ConnectionDiagnosticsViewModel vm)
            vm.RunCommand.Execute().Subscribe();
    }

    private void Header_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only a left-button press starts a window drag.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            WindowMoveDrag.BeginWindowMoveDrag(this, e);
    }

    private void Close_Click(object? sender, RoutedEventArgs e) => this.PostClose();

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            this.PostClose();
            // Marking Escape handled and returning keeps it from reaching the base key handler.
            e.Handled = true;
            return;
        }
        base.OnKeyDown(e);
    }

    /// <summary>
    /// The handler's name is passed along with ExportReportAsync, which is not awaited here.
    /// </summary>
    private void ExportReport_Click(object? sender, RoutedEventArgs e)
        => Services.FireAndForget.Run(ExportReportAsync, nameof(ExportReport_Click));
}
