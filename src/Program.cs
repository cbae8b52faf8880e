/*
 * Starts the desktop app: configures Avalonia with platform detection, trace logging and
 * ReactiveUI, and forces software rendering on X11 and Win32 when the saved settings turn hardware
 * acceleration off.
 */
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
    public static AppBuilder BuildAvaloniaApp()
    {
        var builder = AppBuilder.Configure<App>().UsePlatformDetect();
        // The settings file is read once here, before the app exists, so a changed value only
        // matters at the next start.
        if (!JsonSettingsService.Load(AppPaths.SettingsFile).Settings.HardwareAcceleration)
            builder = builder
                .With(new X11PlatformOptions { RenderingMode = [X11RenderingMode.Software] })
                .With(new Win32PlatformOptions { RenderingMode = [Win32RenderingMode.Software] });
        return builder.LogToTrace().UseReactiveUI(_ => { });
    }
}
