using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.DependencyInjection;
using VelaShell.Core.Credentials;
using VelaShell.Core.Data;
using VelaShell.Docking;
using VelaShell.Presentation.ViewModels;
using VelaShell.Services;
using VelaShell.Services.Ssh;
using VelaShell.ViewModels;
using VelaShell.Views;

namespace VelaShell;

public partial class App : Application
{
    public IServiceProvider? Services { get; private set; }

    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        Services = ConfigureServices();
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = CreateMainWindow();
        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>The main window the program opened last; dialogs of services open over it.</summary>
    public MainWindow? MainWindow { get; private set; }

    public MainWindow CreateMainWindow() =>
        MainWindow = new MainWindow { DataContext = Services!.GetRequiredService<MainWindowViewModel>() };

    private static ServiceProvider ConfigureServices()
    {
        var services = new ServiceCollection();
        services.AddSingleton<ISettingsService>(_ => JsonSettingsService.Load(AppPaths.SettingsFile));
        services.AddSingleton<ISessionRepository>(_ => new JsonSessionRepository(AppPaths.FileIn("sessions.json")));
        services.AddSingleton<ISharedCredentialStore>(_ => new JsonSharedCredentialStore(AppPaths.FileIn("credentials.json")));
        services.AddSingleton<IKnownHostStore>(_ => new JsonKnownHostStore(AppPaths.FileIn("known_hosts.json")));
        services.AddSingleton<IHostKeyPrompt, DialogHostKeyPrompt>();
        services.AddSingleton<HostKeyVerifier>();
        services.AddSingleton<SshConnector>();
        services.AddSingleton<DockWorkspace>();
        services.AddSingleton<SidebarViewModel>();
        services.AddSingleton<StatusBarViewModel>();
        services.AddSingleton<ToastHostViewModel>();
        services.AddSingleton<NotificationPanelViewModel>();
        services.AddSingleton<MainWindowViewModel>();
        return services.BuildServiceProvider();
    }
}
