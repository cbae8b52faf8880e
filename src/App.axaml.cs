using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using VelaShell.Controls;
using VelaShell.Core.Models;
using VelaShell.Core.Recording;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.DependencyInjection;
using VelaShell.Core.Commands;
using VelaShell.Core.Credentials;
using VelaShell.Core.Services;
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
        AppearanceApplier.Attach(this, Services.GetRequiredService<ISettingsService>().Settings);
        Services.GetRequiredService<SecurityAlerts>();
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Services.GetRequiredService<XServerEngine>().Stop();
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var splash = ShowSplash(Services.GetRequiredService<ISettingsService>().Settings);
            desktop.MainWindow = CreateMainWindow();
            if (splash is not null)
                desktop.MainWindow.Opened += (_, _) => DispatcherTimer.RunOnce(splash.Close, TimeSpan.FromSeconds(1.5));
            var window = MainWindow!;
            window.Opened += (_, _) => FireAndForget.Run(() => Services.GetRequiredService<ExternalLaunch>().HandleAsync(desktop.Args ?? [], window), nameof(ExternalLaunch));
        }
        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>The main window the program opened last; dialogs of services open over it.</summary>
    public MainWindow? MainWindow { get; private set; }

    public MainWindow CreateMainWindow() =>
        MainWindow = new MainWindow { DataContext = Services!.GetRequiredService<MainWindowViewModel>() };

    /// <summary>The start splash in the style the Appearance page chose; none for the style None.</summary>
    private static Window? ShowSplash(AppSettings settings)
    {
        if (settings.SplashStyle == 5)
            return null;
        var splash = new Window
        {
            Width = 420,
            Height = 200,
            WindowDecorations = WindowDecorations.None,
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            ShowInTaskbar = false,
            Content = new SplashPreview
            {
                SplashStyle = settings.SplashStyle,
                ThemeId = settings.ThemeMode.ToString().ToLowerInvariant(),
                AccentColor = settings.AccentColor
            }
        };
        splash.Show();
        return splash;
    }

    private static ServiceProvider ConfigureServices()
    {
        var services = new ServiceCollection();
        services.AddSingleton<ISettingsService>(_ => JsonSettingsService.Load(AppPaths.SettingsFile));
        services.AddSingleton<IAuditLogService>(sp => new JsonLinesAuditLogService(AppPaths.FileIn("audit.log"), sp.GetRequiredService<ISettingsService>()));
        services.AddSingleton<ISessionRecordingStore>(_ => new AsciicastRecordingStore(AppPaths.FileIn("recordings")));
        services.AddSingleton<SecurityAlerts>();
        services.AddSingleton<VelaShell.Services.Update.UpdateService>();
        services.AddSingleton<AboutViewModel>();
        services.AddSingleton(sp => new SyncViewModel(sp.GetRequiredService<ISettingsService>(), sp.GetRequiredService<ISessionRepository>(),
            sp.GetRequiredService<QuickCommandStore>(), sp.GetRequiredService<StatusBarViewModel>(), AppPaths.ConfigDirectory));
        services.AddSingleton(_ => new XServerEngine(AppPaths.FileIn("xserver.json")));
        services.AddSingleton<XServerToggleViewModel>();
        services.AddSingleton<VelaShell.ViewModels.Settings.XServerSettingsPageViewModel>();
        services.AddSingleton<ExternalLaunch>();
        services.AddSingleton<ISessionRepository>(_ => new JsonSessionRepository(AppPaths.FileIn("sessions.json")));
        services.AddSingleton<ISharedCredentialStore>(_ => new JsonSharedCredentialStore(AppPaths.FileIn("credentials.json"), AppPaths.FileIn("credential-secrets.json")));
        services.AddSingleton<IKnownHostStore>(_ => new JsonKnownHostStore(AppPaths.FileIn("known_hosts.json")));
        services.AddSingleton(_ => new SshKeyService(AppPaths.FileIn("keys")));
        services.AddSingleton(_ => new QuickCommandStore(AppPaths.FileIn("quick-commands.json")));
        services.AddSingleton<QuickCommandRunnerViewModel>();
        services.AddSingleton<SettingsViewModel>();
        services.AddSingleton<FileTransferViewModel>();
        services.AddSingleton(_ => new JsonBookmarkStore(AppPaths.FileIn("bookmarks.json")));
        services.AddSingleton<IHostKeyPrompt, DialogHostKeyPrompt>();
        services.AddSingleton<ILoginPrompt, DialogLoginPrompt>();
        services.AddSingleton<ISharedCredentialPrompt, DialogSharedCredentialPrompt>();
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
