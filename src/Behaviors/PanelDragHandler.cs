using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace VelaShell.Behaviors;

/// <summary>A floating panel's view model: the offset its view is translated by.</summary>
public interface IDraggablePanel
{
    double OffsetX { get; set; }
    double OffsetY { get; set; }
}

/// <summary>Moves a floating panel while its handle is dragged, writing the offset to the panel's view model.</summary>
public static class PanelDragHandler
{
    public static void Attach(Control panel, Border handle)
    {
        Point? last = null;
        handle.PointerPressed += (_, e) =>
        {
            if (!e.GetCurrentPoint(handle).Properties.IsLeftButtonPressed || panel.Parent is not Visual parent)
                return;
            last = e.GetPosition(parent);
            e.Pointer.Capture(handle);
            e.Handled = true;
        };
        handle.PointerMoved += (_, e) =>
        {
            if (last is not { } from || panel.DataContext is not IDraggablePanel vm || panel.Parent is not Visual parent)
                return;
            var to = e.GetPosition(parent);
            vm.OffsetX += to.X - from.X;
            vm.OffsetY += to.Y - from.Y;
            last = to;
        };
        handle.PointerReleased += (_, e) =>
        {
            last = null;
            e.Pointer.Capture(null);
        };
    }
}
