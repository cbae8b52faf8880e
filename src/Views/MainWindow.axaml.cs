using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Microsoft.Extensions.DependencyInjection;
using VelaShell.Services;
using VelaShell.Services.Ssh;
using VelaShell.ViewModels;
using VelaShell.ViewModels.Settings;
using VelaShell.Views.Settings;

namespace VelaShell.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }

    private MainWindowViewModel? ViewModel => DataContext as MainWindowViewModel;

    private static IServiceProvider Services => ((App)Avalonia.Application.Current!).Services!;

    private void TunnelHelp_Click(object? sender, RoutedEventArgs e) =>
        new TunnelHelpDialog().ShowDialog(this);

    private void ProxySettings_Click(object? sender, RoutedEventArgs e) =>
        new Window
        {
            Title = Core.Resources.Strings.Get("SetProxy_Title"),
            Width = 640,
            Height = 720,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Background = Background,
            Content = new ScrollViewer
            {
                Padding = new Avalonia.Thickness(24),
                Content = new ProxySettingsPage { DataContext = new ProxySettingsViewModel(Services.GetRequiredService<ISettingsService>()) }
            }
        }.Show(this);

    private void SessionList_DoubleTapped(object? sender, TappedEventArgs e) => Connect_Click(sender, e);

    private void Connect_Click(object? sender, RoutedEventArgs e)
    {
        if (ViewModel is not { } vm)
            return;
        foreach (var profile in vm.Sidebar.Selected)
            vm.Connect(profile);
    }

    private void Diagnose_Click(object? sender, RoutedEventArgs e)
    {
        if (ViewModel?.Sidebar.Selected.FirstOrDefault() is not { } profile)
            return;
        new ConnectionDiagnosticsView
        {
            DataContext = new ConnectionDiagnosticsViewModel(profile, Services.GetRequiredService<SshConnector>())
        }.Show(this);
    }
}
