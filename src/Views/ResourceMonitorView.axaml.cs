/*
 * Refreshes the view model about once a second while the view is in the visual tree. Attaching
 * refreshes at once and starts a background-priority timer, and detaching stops it and drops it.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class ResourceMonitorView : UserControl
{
    private DispatcherTimer? _pollTimer;

    public ResourceMonitorView()
    {
        InitializeComponent();
        AttachedToVisualTree += OnAttached;
        DetachedFromVisualTree += OnDetached;
    }

    private void OnAttached(object? sender, Avalonia.VisualTreeAttachmentEventArgs e)
    {
        // The first refresh runs now rather than one interval later.
        Refresh();
        _pollTimer = new DispatcherTimer(
            TimeSpan.FromSeconds(1),
            DispatcherPriority.Background,
            (_, _) => Refresh());
        _pollTimer.Start();
    }

    private void OnDetached(object? sender, Avalonia.VisualTreeAttachmentEventArgs e)
    {
        _pollTimer?.Stop();
        _pollTimer = null;
    }

    private void Refresh()
    {
        // The check skips refreshing while DataContext is unset or of another type.
        if (DataContext is ResourceMonitorViewModel vm)
            vm.RefreshAsync();
    }
}
