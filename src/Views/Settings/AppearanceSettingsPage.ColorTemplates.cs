/*
 * Builds the Avalonia item templates that show lists of color strings as horizontal rows: accent
 * colors as round clickable buttons, and theme and palette colors as square swatches. Each item's
 * color string is its data context, so bindings without a path use it for the tooltip and, through
 * StringToBrushConverter, for the background. Accent buttons call the owning ItemsControl's
 * SelectAccentColorCommand with that string.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using VelaShell.Converters;

namespace VelaShell.Views.Settings;

public partial class AppearanceSettingsPage : UserControl
{
    internal static readonly FuncTemplate<Panel?> AccentColorPanelTemplate =
        new(() => new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 });

    /// <summary>
    /// The item argument is ignored because every binding reads the color string from the created
    /// control's data context.
    /// </summary>
    internal static readonly FuncDataTemplate<string> AccentColorButtonTemplate =
        new((_, _) => CreateAccentColorButton());

    internal static readonly FuncTemplate<Panel?> ThemeColorPanelTemplate =
        new(() => new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 });

    internal static readonly FuncDataTemplate<string> ThemeColorSwatchTemplate =
        new((_, _) => CreateColorSwatch());

    internal static readonly FuncTemplate<Panel?> PaletteColorPanelTemplate =
        new(() => new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 });

    internal static readonly FuncDataTemplate<string> PaletteColorSwatchTemplate =
        new((_, _) => CreateColorSwatch());

    private static Button CreateAccentColorButton()
    {
        var button = new Button
        {
            Width = 24,
            Height = 24,
            CornerRadius = new CornerRadius(12),
            Padding = new Thickness(0),
            Cursor = new Cursor(StandardCursorType.Hand)
        };

        button[!ToolTip.TipProperty] = new Binding();
        button[!Button.BackgroundProperty] = new Binding { Converter = StringToBrushConverter.Instance };
        // The data context here is only a color string, so the command is read from the nearest
        // ItemsControl ancestor's data context.
        button[!Button.CommandProperty] = new Binding("DataContext.SelectAccentColorCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(ItemsControl)
            }
        };
        // A binding without a path passes the color string itself as the command parameter.
        button[!Button.CommandParameterProperty] = new Binding();

        return button;
    }

    /// <summary>
    /// Both the theme and palette templates share this swatch, which shows a color but has no
    /// command.
    /// </summary>
    private static Border CreateColorSwatch()
    {
        var border = new Border
        {
            Width = 28,
            Height = 28,
            CornerRadius = new CornerRadius(4)
        };

        // Binding to the resource observable, rather than reading the resource once, updates the
        // border brush whenever the resource changes.
        border.Bind(Border.BorderBrushProperty, border.GetResourceObservable("VelaBorderSecondary"));
        border.BorderThickness = new Thickness(1);
        border[!ToolTip.TipProperty] = new Binding();
        border[!Border.BackgroundProperty] = new Binding { Converter = StringToBrushConverter.Instance };

        return border;
    }
}
