/*
 * Drives the settings window from the main window's menu. It walks every page, closes with Escape
 * or the close button, recolours the accent, and applies a background image, font size, sidebar
 * side and colour scheme. It also switches the theme and the tab style. Effects are read from live
 * application resources and main window controls, and persisted values come from a fresh
 * JsonSettingsService.Load. Open clicks a menu item and requires exactly one owned SettingsWindow,
 * so every test closes its window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI.Primitives;
using VelaShell.Core.Models;
using VelaShell.Services;
using VelaShell.ViewModels;
using VelaShell.ViewModels.Settings;
using VelaShell.Views;
using VelaShell.Views.Settings;

namespace VelaShell.Tests;

public class SettingsWindowTests
{
    private static SettingsWindow Open(MainWindow window, string menuItem)
    {
        window.FindControl<MenuItem>(menuItem)!.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        Dispatcher.UIThread.RunJobs();
        return Assert.Single(window.OwnedWindows.OfType<SettingsWindow>());
    }

    private static SettingsViewModel ViewModel(SettingsWindow settings) => (SettingsViewModel)settings.DataContext!;

    /// <summary>
    /// Reads the colour of a brush resource as the app currently resolves it, so theme and accent
    /// changes show here at once.
    /// </summary>
    private static Color Resource(string key) => ((ISolidColorBrush)Application.Current!.FindResource(key)!).Color;

    [AvaloniaFact]
    public void Settings_menu_walks_every_page_the_proxy_entry_opens_the_proxy_page_and_both_ways_close()
    {
        var window = Loopback.MainWindow();
        var settings = Open(window, "SettingsMenuItem");
        // The first page opens wrapped in a ThemeVariantScope, with the options page as its child.
        Assert.IsType<SettingsOptionsPage>(Assert.IsType<ThemeVariantScope>(settings.Page).Child);
        var list = settings.FindControl<ListBox>("PageList")!;
        foreach (var entry in SettingsWindow.Pages)
        {
            // After each selection the jobs run so the page loads, and every page must come with a
            // data context.
            list.SelectedItem = entry;
            Dispatcher.UIThread.RunJobs();
            Assert.NotNull(settings.Page);
            Assert.NotNull(settings.Page!.DataContext);
        }
        settings.KeyPressQwerty(PhysicalKey.Escape, RawInputModifiers.None);
        Dispatcher.UIThread.RunJobs();
        Assert.Empty(window.OwnedWindows);

        settings = Open(window, "ProxySettingsMenuItem");
        Assert.IsType<ProxySettingsPage>(settings.Page);
        settings.FindControl<Button>("CloseButton")!.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
        Assert.Empty(window.OwnedWindows);
    }

    [AvaloniaFact]
    public void Accent_presets_and_a_typed_colour_recolour_the_buttons_and_follow_theme_gives_the_theme_accent_back()
    {
        var settings = Open(Loopback.MainWindow(), "SettingsMenuItem");
        var vm = ViewModel(settings);
        // The accent is captured before any change so the follow-theme step can be compared with
        // it.
        var themeAccent = Resource("VelaAccent");

        vm.SetAccentColorCommand.Execute(vm.AccentPresets[2]).Subscribe();
        Assert.Equal(Color.Parse(vm.AccentPresets[2]), Resource("VelaAccent"));
        vm.AccentColor = "#FF8800";
        Assert.Equal(Color.Parse("#FF8800"), Resource("VelaAccent"));
        settings.FindControl<ListBox>("PageList")!.SelectedItem = SettingsWindow.Pages.Single(p => p.Key == "SetAppear_Title");
        Dispatcher.UIThread.RunJobs();
        // The follow-theme button is the one whose CommandParameter is the empty string, and
        // running its command clears the stored accent.
        var follow = settings.Page!.GetVisualDescendants().OfType<Button>().First(b => Equals(b.CommandParameter, ""));
        follow.Command!.Execute(follow.CommandParameter);
        Assert.Equal("", vm.Settings.AccentColor);
        Assert.Equal(themeAccent, Resource("VelaAccent"));
        settings.Close();
    }

    [AvaloniaFact]
    public void Background_image_ui_font_size_sidebar_side_and_scheme_take_effect_and_are_kept_for_the_next_start()
    {
        var window = Loopback.MainWindow();
        var vm = ViewModel(Open(window, "SettingsMenuItem"));
        var image = Path.Combine(TestApp.ConfigHome, "background.png");
        // A 4 by 4 bitmap at 96 DPI is saved as the background file that gets loaded.
        using (var bitmap = new WriteableBitmap(new PixelSize(4, 4), new Vector(96, 96)))
            bitmap.Save(image);

        vm.Appearance.BackgroundImagePath = image;
        vm.Settings.BackgroundImageOpacity = 40;
        vm.Settings.UiFontSize = 24;
        // Index 1 moves the sidebar to grid column 1. Scheme index 3 is stored as Dracula, with
        // background #282A36 and 16 swatches.
        vm.SidebarPositionIndex = 1;
        vm.ColorSchemeIndex = 3;
        vm.TerminalBehavior.LineHeight = 18;
        try
        {
            var background = window.FindControl<Image>("BackgroundImage")!;
            Assert.NotNull(background.Source);
            // An opacity of 40 percent becomes 0.4 on the image control.
            Assert.Equal(0.4, background.Opacity);
            // With UiFontSize 24, the VelaFontSize12 resource resolves to 24.
            Assert.Equal(24.0, Application.Current!.FindResource("VelaFontSize12"));
            Assert.Equal(1, Grid.GetColumn(window.FindControl<Border>("SidebarPane")!));
            Assert.Equal("#282A36", vm.Settings.TerminalBackground);
            Assert.Equal(16, vm.SchemeSwatches.Count);

            var reloaded = JsonSettingsService.Load(AppPaths.SettingsFile).Settings;
            Assert.Equal((image, 40, 24.0, 1, "Dracula", 18.0),
                (reloaded.BackgroundImagePath, reloaded.BackgroundImageOpacity, reloaded.UiFontSize, reloaded.SidebarPosition,
                 reloaded.TerminalColorScheme, reloaded.TerminalBehavior.LineHeight));
        }
        finally
        {
            // The values are reset for later tests: no background, font size 12, sidebar index 0
            // and scheme 0. The asserts after finally check that the reset undoes the effects.
            vm.Appearance.BackgroundImagePath = "";
            (vm.Settings.UiFontSize, vm.SidebarPositionIndex, vm.ColorSchemeIndex) = (12, 0, 0);
        }
        Assert.Null(window.FindControl<Image>("BackgroundImage")!.Source);
        Assert.Equal(12.0, Application.Current!.FindResource("VelaFontSize12"));
    }

    [AvaloniaFact]
    public void The_options_page_theme_colour_switches_the_program_to_the_white_theme_and_back()
    {
        var settings = Open(Loopback.MainWindow(), "SettingsMenuItem");
        var radios = settings.Page!.GetVisualDescendants().OfType<RadioButton>().ToList();
        // The radio buttons are found by their exact label text. This one sets ThemeMode White
        // together with the light theme variant.
        radios.Single(r => (string?)r.Content == "白色简约").IsChecked = true;
        Assert.Equal(AppThemeMode.White, ViewModel(settings).Settings.ThemeMode);
        Assert.Equal(Avalonia.Styling.ThemeVariant.Light, Application.Current!.RequestedThemeVariant);
        Assert.Equal(Color.Parse("#F7F8FA"), Resource("VelaBgPrimary"));

        radios.Single(r => (string?)r.Content == "紫色渐变").IsChecked = true;
        Assert.Equal(AppThemeMode.Purple, ViewModel(settings).Settings.ThemeMode);
        Assert.Equal(Color.Parse("#1B1D23"), Resource("VelaBgPrimary"));

        var window = (MainWindow)settings.Owner!;
        // A plugin document is opened so that a tab exists whose TabRoot border can be inspected.
        var tab = new VelaShell.Docking.PluginWorkspaceDocument { Title = "styled" };
        window.ViewModel().Workspace.Open(tab);
        // One tab style gives square corners, and the other rounds only the top two corners by 6.
        radios.Single(r => (string?)r.Content == "经典模式").IsChecked = true;
        Assert.Equal(default, Loopback.TabOf(window, tab).FindControl<Border>("TabRoot")!.CornerRadius);
        radios.Single(r => (string?)r.Content == "卡片模式").IsChecked = true;
        Assert.Equal(new CornerRadius(6, 6, 0, 0), Loopback.TabOf(window, tab).FindControl<Border>("TabRoot")!.CornerRadius);
        settings.Close();
    }
}
