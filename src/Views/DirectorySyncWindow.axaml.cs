using Avalonia.Controls;
using Avalonia.Interactivity;

namespace VelaShell.Views;

/// <summary>The directory sync dialog: rules, a preview of the steps, and the run.</summary>
public partial class DirectorySyncWindow : Window
{
    public DirectorySyncWindow() => InitializeComponent();

    private void Close_Click(object? sender, RoutedEventArgs e) => this.PostClose();
}
