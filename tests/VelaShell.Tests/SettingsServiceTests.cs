/*
 * Checks settings persistence: a change is written at once and read back by a fresh load, the
 * settings path follows XDG_CONFIG_HOME even for a folder that does not exist yet, and an
 * unreadable file falls back to defaults.
 */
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
        // Flipping the current value makes a real change whatever an earlier test left behind.
        settings.Settings.MultiRowTabs = !settings.Settings.MultiRowTabs;

        var reloaded = JsonSettingsService.Load(AppPaths.SettingsFile);

        Assert.StartsWith(TestApp.ConfigHome, AppPaths.SettingsFile);
        Assert.Equal(settings.Settings.MultiRowTabs, reloaded.Settings.MultiRowTabs);
    }

    [Fact]
    public void The_config_folder_is_made_under_XDG_CONFIG_HOME_when_that_folder_does_not_exist_yet()
    {
        var fresh = Path.Combine(TestApp.ConfigHome, "fresh-home");
        // The variable is process-wide, so the finally block restores it to keep other tests under
        // the test config home.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", fresh);
        try
        {
            Assert.Equal(Path.Combine(fresh, "VelaShell", "settings.json"), AppPaths.SettingsFile);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", TestApp.ConfigHome);
        }
    }

    [Fact]
    public void A_damaged_settings_file_starts_with_defaults()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "settings.json");
        File.WriteAllText(path, "{ not json");

        // MultiRowTabs defaults to false, and loading the damaged file must give that default.
        Assert.False(JsonSettingsService.Load(path).Settings.MultiRowTabs);
    }
}
