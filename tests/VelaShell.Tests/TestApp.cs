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
        return AppBuilder.Configure<App>()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions())
            .UseReactiveUI(_ => { });
    }

    public static App Current => (App)Application.Current!;
}
