using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace VelaShell;

public enum WindowChromeKind
{
    Dialog,
    Tool
}

/// <summary>Frameless window chrome: the window's own card draws the frame and title bar.</summary>
public static class WindowChrome
{
    public static void Apply(Window window, WindowChromeKind kind, Control? resizeGrip = null)
    {
        window.WindowDecorations = WindowDecorations.None;
        window.Background = Brushes.Transparent;
        window.TransparencyLevelHint = [WindowTransparencyLevel.Transparent];
        if (kind == WindowChromeKind.Tool && resizeGrip is not null)
        {
            window.CanResize = true;
            resizeGrip.Cursor = new Cursor(StandardCursorType.BottomRightCorner);
            resizeGrip.PointerPressed += (_, e) =>
            {
                if (e.GetCurrentPoint(resizeGrip).Properties.IsLeftButtonPressed)
                    window.BeginResizeDrag(WindowEdge.SouthEast, e);
            };
        }
    }
}

public static class WindowMoveDrag
{
    public static void BeginWindowMoveDrag(this Window window, PointerPressedEventArgs e)
    {
        if (window.WindowState == WindowState.Normal)
            window.BeginMoveDrag(e);
    }
}

public static class WindowCloseExtensions
{
    /// <summary>Closes the window on the next dispatcher turn, so the close passes through Closing.</summary>
    public static void PostClose(this Window window, object? result = null) =>
        Dispatcher.UIThread.Post(() => window.Close(result));

    /// <summary>Focuses the first enabled text box of the window.</summary>
    public static async Task FocusFirstInputAsync(this Window window)
    {
        await Dispatcher.UIThread.InvokeAsync(() => { }, DispatcherPriority.Loaded);
        window.GetVisualDescendants().OfType<TextBox>().FirstOrDefault(t => t.IsEffectivelyEnabled && t.IsVisible)?.Focus();
    }
}
