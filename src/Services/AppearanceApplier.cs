/*
 * Copies the appearance settings into the application's resource dictionary as brushes, a font
 * family and font sizes, which views look up by key. Attach applies them once, then reapplies them
 * whenever one of the watched settings changes. Each pass rewrites every key it owns, so the
 * result depends only on the current settings and not on earlier passes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Styling;
using VelaShell.Core.Models;

namespace VelaShell.Services;

/// <summary>Puts the appearance settings into the application's resources, at start and on every change.</summary>
public static class AppearanceApplier
{
    /// <summary>
    /// Every font-size resource key is "VelaFontSize" plus one of these base sizes.
    /// </summary>
    private static readonly int[] FontSizes = [9, 10, 11, 12, 13, 14, 15, 16, 20];

    /// <summary>
    /// Overrides that exist only in the white theme; in any other theme mode these keys are
    /// removed.
    /// </summary>
    private static readonly Dictionary<string, string> WhiteTheme = new()
    {
        ["VelaBgPrimary"] = "#F7F8FA", ["VelaBgSidebar"] = "#FFFFFF", ["VelaBgSurface"] = "#FFFFFF", ["VelaBgElevated"] = "#F1F2F5",
        ["VelaBgInput"] = "#FFFFFF", ["VelaBgHover"] = "#ECEEF2", ["VelaBgActive"] = "#E2E5EB", ["VelaBgDockDocument"] = "#F7F8FA",
        ["VelaBgSftpPanel"] = "#F4F5F7", ["VelaTabActiveBg"] = "#FFFFFF", ["VelaTabInactiveBg"] = "#EEF0F3",
        ["VelaBorderPrimary"] = "#E2E8F0", ["VelaBorderSecondary"] = "#CBD5E0", ["VelaTextPrimary"] = "#1A202C",
        ["VelaTextSecondary"] = "#2D3748", ["VelaTextTertiary"] = "#5A6577", ["VelaTextMuted"] = "#A0AEC0",
        ["VelaAccent"] = "#7C3AED", ["VelaAccentDim"] = "#EDE9FE", ["VelaAccentText"] = "#6D28D9"
    };

    /// <summary>
    /// Only changes to these settings trigger a reapply.
    /// </summary>
    private static readonly string[] Applied = [nameof(AppSettings.ThemeMode), nameof(AppSettings.SurfaceMode), nameof(AppSettings.AccentColor),
        nameof(AppSettings.UiFontFamily), nameof(AppSettings.UiFontSize)];

    public static void Attach(Application app, AppSettings settings)
    {
        Apply(app, settings);
        settings.PropertyChanged += (_, e) =>
        {
            // A null property name means all properties may have changed, so that case reapplies
            // too.
            if (e.PropertyName is null || Applied.Contains(e.PropertyName))
                Apply(app, settings);
        };
    }

    private static void Apply(Application app, AppSettings settings)
    {
        var resources = app.Resources;
        var white = settings.ThemeMode == AppThemeMode.White;
        app.RequestedThemeVariant = white ? ThemeVariant.Light : ThemeVariant.Dark;
        // Removing the keys when not white, rather than keeping the old brushes, lets a switch
        // from white back to dark undo the overrides.
        foreach (var (key, color) in WhiteTheme)
            Set(resources, key, white ? new SolidColorBrush(Color.Parse(color)) : null);
        // Glass runs after the theme loop so its translucent surface, at 0.85 opacity, replaces
        // the plain one in either theme.
        if (settings.SurfaceMode == AppSurfaceMode.Glass)
            Set(resources, "VelaBgSurface", new SolidColorBrush(Color.Parse(white ? WhiteTheme["VelaBgSurface"] : "#22252C"), 0.85));

        // An accent that doesn't parse leaves the accent keys as the theme step left them: the
        // white overrides, or removed in other modes.
        if (Color.TryParse(settings.AccentColor, out var accent))
        {
            resources["VelaAccent"] = new SolidColorBrush(accent);
            resources["VelaAccentDim"] = new SolidColorBrush(accent, 0.3);
            resources["VelaAccentText"] = new SolidColorBrush(accent);
        }

        Set(resources, "VelaUiFont", settings.UiFontFamily.Length > 0 ? new FontFamily(settings.UiFontFamily) : null);
        // The clamped size divided by 12 scales each base size; when the result is 1 the keys are
        // removed so the unscaled defaults apply.
        var scale = Math.Clamp(settings.UiFontSize, 9, 24) / 12;
        foreach (var size in FontSizes)
            Set(resources, "VelaFontSize" + size, scale == 1 ? null : size * scale);
    }

    /// <summary>
    /// A null value deletes the key instead of storing null, so the key stops overriding any other
    /// definition of it.
    /// </summary>
    private static void Set(IResourceDictionary resources, string key, object? value)
    {
        if (value is null)
            resources.Remove(key);
        else
            resources[key] = value;
    }
}
