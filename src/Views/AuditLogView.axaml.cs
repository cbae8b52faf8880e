/*
 * Tool-style window for the audit log that draws its own header: a left-button drag on the header
 * moves the window, and double-tapping the header or clicking maximize toggles maximized state. A
 * bottom-right grip resizes the window, and Escape first clears a non-empty search, then closes on
 * the next press.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class AuditLogView : Window
{
    public AuditLogView()
    {
        InitializeComponent();
        // Runs after InitializeComponent so that the named ResizeGrip control already exists.
        WindowChrome.Apply(this, WindowChromeKind.Tool, ResizeGrip);
    }

    private void Header_PointerPressed(object sender, PointerPressedEventArgs e)
    {
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            WindowMoveDrag.BeginWindowMoveDrag(this, e);
    }

    private void Header_DoubleTapped(object sender, TappedEventArgs e)
    {
        // Double-taps that land inside a header button are ignored, so pressing a caption button
        // twice doesn't also toggle maximize.
        if (e.Source is Visual source && source.FindAncestorOfType<Button>(true) is not null)
            return;

        ToggleMaximize();
    }

    private void Maximize_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        ToggleMaximize();
    }

    private void ToggleMaximize()
    {
        WindowState = WindowState == WindowState.Maximized
            ? WindowState.Normal
            : WindowState.Maximized;
    }

    private void ResizeGrip_PointerPressed(object sender, PointerPressedEventArgs e)
    {
        // Always resizes from the south-east corner, whichever part of the grip was pressed.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            BeginResizeDrag(WindowEdge.SouthEast, e);
    }

    private void Close_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e) => this.PostClose();

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            if (DataContext is AuditLogViewModel vm && !string.IsNullOrEmpty(vm.SearchText))
                vm.SearchText = string.Empty;
            else
                this.PostClose();
            // Marked handled in both branches so Escape never reaches the base handler.
            e.Handled = true;
            return;
        }

        base.OnKeyDown(e);
    }
}
