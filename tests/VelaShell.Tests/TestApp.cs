using Avalonia;
using Avalonia.Headless;
using ReactiveUI.Avalonia;
using VelaShell.Tests;

[assembly: AvaloniaTestApplication(typeof(TestApp))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelaShell.Tests;

/// <summary>The program's own App on the headless platform, with its config and data folders in a fresh temp folder.</summary>
public static class TestApp
{
    public static readonly string ConfigHome = Directory.CreateTempSubdirectory("velashell-tests-").FullName;

    public static AppBuilder BuildAvaloniaApp()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(ConfigHome, "data"));
        var builder = AppBuilder.Configure<App>()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions())
            .UseReactiveUI(_ => { });
        // Each test sets the app up anew after the dispatcher was reset. The test's thread takes the UI dispatcher first thing:
        // the platform takes it only when it makes the compositor, and a thread an earlier test left running (a connection,
        // a timer) that posts to Dispatcher.UIThread before then becomes the UI thread, and the setup fails.
        var runtime = builder.RuntimePlatformServicesInitializer;
        return builder.UseRuntimePlatformSubsystem(() => { _ = Avalonia.Threading.Dispatcher.UIThread; runtime?.Invoke(); }, builder.RuntimePlatformServicesName ?? "");
    }

    public static App Current => (App)Application.Current!;
}
