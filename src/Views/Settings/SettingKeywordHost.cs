using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace VelaShell.Views.Settings;

/// <summary>Wraps one section of a settings page, named by SectionId, with the colour that marks it.</summary>
public sealed class SettingKeywordHost : ContentControl
{
    public static readonly StyledProperty<string?> SectionIdProperty = AvaloniaProperty.Register<SettingKeywordHost, string?>(nameof(SectionId));
    public static readonly StyledProperty<Color> AccentColorProperty = AvaloniaProperty.Register<SettingKeywordHost, Color>(nameof(AccentColor));

    public string? SectionId { get => GetValue(SectionIdProperty); set => SetValue(SectionIdProperty, value); }
    public Color AccentColor { get => GetValue(AccentColorProperty); set => SetValue(AccentColorProperty, value); }
}
