/*
 * Loads the panel markup and attaches drag handling when its DragHandle border exists.
 */
using Avalonia.Controls;
using VelaShell.Behaviors;

namespace VelaShell.Views;

public partial class NotificationPanelView : UserControl
{
    public NotificationPanelView()
    {
        InitializeComponent();
        // Needs InitializeComponent first; without a DragHandle border, no drag handler is
        // attached.
        if (this.FindControl<Border>("DragHandle") is { } handle)
            PanelDragHandler.Attach(this, handle);
    }
}
