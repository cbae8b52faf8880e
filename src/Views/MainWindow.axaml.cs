using Avalonia.Controls;
using Avalonia.Interactivity;

namespace VelaShell.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }

    private void TunnelHelp_Click(object? sender, RoutedEventArgs e) =>
        new TunnelHelpDialog().ShowDialog(this);
}
