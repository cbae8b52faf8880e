using Avalonia.Headless.XUnit;
using Microsoft.Extensions.DependencyInjection;
using VelaShell.Services;

namespace VelaShell.Tests;

public class SettingsServiceTests
{
    [AvaloniaFact]
    public void A_changed_setting_is_saved_at_once_and_loaded_at_the_next_start()
    {
        var settings = TestApp.Current.Services!.GetRequiredService<ISettingsService>();
        settings.Settings.MultiRowTabs = !settings.Settings.MultiRowTabs;

        var reloaded = JsonSettingsService.Load(AppPaths.SettingsFile);

        Assert.StartsWith(TestApp.ConfigHome, AppPaths.SettingsFile);
        Assert.Equal(settings.Settings.MultiRowTabs, reloaded.Settings.MultiRowTabs);
    }

    [Fact]
    public void A_damaged_settings_file_starts_with_defaults()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "settings.json");
        File.WriteAllText(path, "{ not json");

        Assert.False(JsonSettingsService.Load(path).Settings.MultiRowTabs);
    }
}
