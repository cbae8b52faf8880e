/*
 * Loads the recording player window's markup; its Close button closes the window through
 * PostClose.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace VelaShell.Views;

/// <summary>The recording player window.</summary>
public partial class RecordingPlayerView : Window
{
    public RecordingPlayerView() => InitializeComponent();

    private void Close_Click(object? sender, RoutedEventArgs e) => this.PostClose();
}
