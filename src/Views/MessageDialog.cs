/*
 * Builds small modal dialogs in code. ConfirmAsync wraps a message whose colour depends on its
 * kind, and ShowCustomAsync wraps any control. Both pass it to ShowAsync, which adds a draggable
 * title bar and two buttons and reports whether the primary button closed the window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace VelaShell.Views;

/// <summary>
/// Info keeps the default text colour, while Warning and Error choose the VelaWarning and VelaError
/// brushes in ConfirmAsync.
/// </summary>
public enum MessageDialogKind
{
    Info,
    Warning,
    Error
}

/// <summary>A small modal dialog with a title, content and two buttons; true when the primary button closed it.</summary>
public static class MessageDialog
{
    public static Task<bool> ConfirmAsync(Window owner, string title, string message, string confirmText, string cancelText,
        MessageDialogKind kind, bool destructive = false)
    {
        var text = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap };
        if (kind != MessageDialogKind.Info)
            text.Foreground = (IBrush?)owner.FindResource(kind == MessageDialogKind.Error ? "VelaError" : "VelaWarning");
        // The destructive flag only changes the primary button's style class to dlg-danger.
        // Pressing that button still returns true.
        return ShowAsync(owner, title, text, confirmText, cancelText, destructive ? "dlg-danger" : "dlg-primary");
    }

    public static Task<bool> ShowCustomAsync(Window owner, string title, Control content, string primaryText, string secondaryText,
        bool customIsPrimary = false) =>
        ShowAsync(owner, title, content, primaryText, secondaryText, customIsPrimary ? "dlg-primary" : "dlg-outline");

    private static async Task<bool> ShowAsync(Window owner, string title, Control content, string primaryText, string secondaryText,
        string primaryClass)
    {
        // The width is fixed at 420 and the height follows the content. The window cannot be
        // resized, stays out of the taskbar and is centred over its owner.
        var dialog = new Window
        {
            Title = title,
            Width = 420,
            SizeToContent = SizeToContent.Height,
            CanResize = false,
            ShowInTaskbar = false,
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        };
        WindowChrome.Apply(dialog, WindowChromeKind.Dialog);
        // IsDefault and IsCancel let Enter and Escape activate the primary and secondary buttons.
        var primary = new Button { Content = primaryText, IsDefault = true, Classes = { primaryClass } };
        var secondary = new Button { Content = secondaryText, IsCancel = true, Classes = { "dlg-outline" } };
        primary.Click += (_, _) => dialog.Close(true);
        secondary.Click += (_, _) => dialog.Close(false);
        var header = new Border
        {
            Classes = { "window-titlebar" },
            Padding = new Thickness(20, 0),
            Child = new TextBlock { Text = title, FontWeight = FontWeight.SemiBold, VerticalAlignment = VerticalAlignment.Center }
        };
        // Pressing on the header starts a window move drag, which makes the custom title bar
        // draggable.
        header.PointerPressed += (_, e) => dialog.BeginWindowMoveDrag(e);
        dialog.Content = new Border
        {
            Classes = { "window-card" },
            Child = new StackPanel
            {
                Children =
                {
                    header,
                    new Border { Padding = new Thickness(20, 16), Child = content },
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 8,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Margin = new Thickness(20, 0, 20, 16),
                        Children = { secondary, primary }
                    }
                }
            }
        };
        // Only Close(true) gives true. Close(false), or closing the window any other way (which
        // yields null), gives false.
        return await dialog.ShowDialog<bool?>(owner) == true;
    }
}
