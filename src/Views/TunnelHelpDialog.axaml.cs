/*
 * Help dialog window with dialog-style chrome. It closes through the close button's handler or the
 * Enter key, and a left-button press on its header starts a window move.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using VelaShell.Localization;

namespace VelaShell.Views;

public partial class TunnelHelpDialog : Window
{
    public TunnelHelpDialog()
    {
        InitializeComponent();
        WindowChrome.Apply(this, WindowChromeKind.Dialog);
    }

    private void Close_Click(object? sender, RoutedEventArgs e)
    {
        this.PostClose();
    }

    // Escape is already bound via Button.IsCancel; OnKeyDown only
    // needs to cover Enter.
    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            this.PostClose();
            // Marking Enter handled keeps it from reaching the base handler once the close has
            // been posted.
            e.Handled = true;
            return;
        }

        base.OnKeyDown(e);
    }

    private void Header_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only the left button starts a drag, so right or middle presses on the header do nothing.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            WindowMoveDrag.BeginWindowMoveDrag(this, e);
        }
    }
}
