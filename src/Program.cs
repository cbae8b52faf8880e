using Avalonia;
using ReactiveUI.Avalonia;
using VelaShell.Services;

namespace VelaShell;

internal static class Program
{
    [STAThread]
    public static void Main(string[] args) =>
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

    /// <summary>Settings → Appearance → hardware acceleration takes effect here, at the next start.</summary>
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .With(JsonSettingsService.Load(AppPaths.SettingsFile).Settings.HardwareAcceleration
                ? new X11PlatformOptions()
                : new X11PlatformOptions { RenderingMode = [X11RenderingMode.Software] })
            .With(JsonSettingsService.Load(AppPaths.SettingsFile).Settings.HardwareAcceleration
                ? new Win32PlatformOptions()
                : new Win32PlatformOptions { RenderingMode = [Win32RenderingMode.Software] })
            .LogToTrace()
            .UseReactiveUI(_ => { });
}
