/*
 * Builds the appearance settings page entirely in code as a vertical stack of sections: theme and
 * accent, background image, rendering, fonts, window behaviour, an optional splash section,
 * terminal colours and the ANSI palette. Each setting is a two-column row made by the helper
 * factories. Values are bound by path to the inherited data context, and labels go through the
 * localization extension so they follow language changes. The accent swatches and the follow-theme
 * button share one command, with the follow-theme button passing an empty string.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using VelaShell.Controls;
using VelaShell.Converters;
using VelaShell.Localization;
using VelaShell.ViewModels;

namespace VelaShell.Views.Settings;

public partial class AppearanceSettingsPage : UserControl
{
    /// <summary>
    /// Builds the page in code rather than XAML, so every binding path here resolves against the
    /// DataContext inherited from the page; the two opacity rows appear only while a background
    /// image path is set.
    /// </summary>
    private void InitializeComponent()
    {
        var root = new StackPanel { Spacing = 14 };
        Content = root;

        var header = new StackPanel { Spacing = 2 };
        header.Children.Add(CreateText("page-title", "SetAppear_Title"));
        header.Children.Add(CreateText("page-subtitle", "SetAppear_Subtitle"));
        root.Children.Add(header);

        // Theme
        root.Children.Add(CreateText("section-title", "Theme"));

        var themeMode = new ComboBox { Width = 140, VerticalAlignment = VerticalAlignment.Center };
        themeMode.Bind(ItemsControl.ItemsSourceProperty, new Binding("ThemeModeOptions"));
        themeMode.Bind(ComboBox.SelectedIndexProperty, new Binding("ThemeModeIndex"));
        root.Children.Add(CreateRow("SetAppear_ThemeMode", "SetAppear_ThemeModeDesc", themeMode));

        var followTheme = new Button();
        followTheme.Classes.Add("dlg-outline");
        SetLocalized(followTheme, ContentControl.ContentProperty, "SetAppear_AccentFollowTheme");
        followTheme.Bind(Button.CommandProperty, new Binding("SetAccentColorCommand"));
        followTheme.CommandParameter = "";

        var accentPresets = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(() => new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 }),
            ItemTemplate = new FuncDataTemplate<string>((color, _) => CreateAccentSwatch(color))
        };
        accentPresets.Bind(ItemsControl.ItemsSourceProperty, new Binding("AccentPresets"));

        var accentColor = new ColorPickerField { Width = 120 };
        accentColor.Bind(ColorPickerField.ValueProperty, new Binding("AccentColor"));
        SetLocalized(accentColor, ColorPickerField.EmptyTextProperty, "SetAppear_AccentFollowTheme");

        root.Children.Add(CreateRow("SetAppear_AccentColor", "SetAppear_AccentColorDesc",
            CreateValuePanel(followTheme, accentPresets, accentColor)));

        var backgroundPath = new TextBox { Width = 200, IsReadOnly = true };
        backgroundPath.Bind(TextBox.TextProperty, new Binding("Settings.BackgroundImagePath"));
        backgroundPath.Bind(ToolTip.TipProperty, new Binding("Settings.BackgroundImagePath"));

        var browseBackground = new Button();
        browseBackground.Classes.Add("dlg-outline");
        SetLocalized(browseBackground, ContentControl.ContentProperty, "SetAppear_BackgroundImageBrowse");
        browseBackground.Click += PickBackgroundImage_Click;

        var clearBackground = new Button();
        clearBackground.Classes.Add("dlg-outline");
        SetLocalized(clearBackground, ContentControl.ContentProperty, "SetAppear_BackgroundImageClear");
        clearBackground.Click += ClearBackgroundImage_Click;

        root.Children.Add(CreateRow("SetAppear_BackgroundImage", "SetAppear_BackgroundImageDesc",
            CreateValuePanel(backgroundPath, browseBackground, clearBackground)));

        var imageOpacityRow = CreateRow("SetAppear_BackgroundImageOpacity", "SetAppear_BackgroundImageOpacityDesc",
            CreateValuePanel(CreateSlider(0, "Settings.BackgroundImageOpacity"), CreatePercentText("Settings.BackgroundImageOpacity")));
        imageOpacityRow.Bind(IsVisibleProperty, new Binding("Settings.BackgroundImagePath") { Converter = StringNotEmptyConverter.Instance });
        root.Children.Add(imageOpacityRow);

        var contentOpacityRow = CreateRow("SetAppear_ContentBgOpacity", "SetAppear_ContentBgOpacityDesc",
            CreateValuePanel(CreateSlider(20, "Settings.ContentBackgroundOpacity"), CreatePercentText("Settings.ContentBackgroundOpacity")));
        contentOpacityRow.Bind(IsVisibleProperty, new Binding("Settings.BackgroundImagePath") { Converter = StringNotEmptyConverter.Instance });
        root.Children.Add(contentOpacityRow);

        root.Children.Add(CreateSeparator());

        // Rendering
        root.Children.Add(CreateText("section-title", "SetAppear_RenderSection"));

        var hardwareAcceleration = new ToggleSwitch { VerticalAlignment = VerticalAlignment.Center };
        hardwareAcceleration.Bind(ToggleSwitch.IsCheckedProperty, new Binding("Settings.HardwareAcceleration"));
        root.Children.Add(CreateRow("SetAppear_HardwareAcceleration", "SetAppear_HardwareAccelerationDesc", hardwareAcceleration, true));

        root.Children.Add(CreateSeparator());

        // Font
        root.Children.Add(CreateText("section-title", "Font"));

        var uiFont = new TextBox { Width = 140, VerticalAlignment = VerticalAlignment.Center };
        uiFont.Bind(TextBox.TextProperty, new Binding("Settings.UiFontFamily"));
        root.Children.Add(CreateRow("SetAppear_UiFont", "SetAppear_UiFontDesc", uiFont));

        var uiFontSize = new NumericUpDown
        {
            Width = 80,
            Minimum = 9m,
            Maximum = 24m,
            Increment = 1m,
            FormatString = "0",
            VerticalAlignment = VerticalAlignment.Center
        };
        uiFontSize.Bind(NumericUpDown.ValueProperty, new Binding("Settings.UiFontSize"));
        root.Children.Add(CreateRow("SetAppear_UiFontSize", "SetAppear_UiFontSizeDesc", uiFontSize));

        root.Children.Add(CreateSeparator());

        // Window
        root.Children.Add(CreateText("section-title", "SetAppear_WindowSection"));

        root.Children.Add(CreateRow("SetAppear_WindowOpacity", "SetAppear_WindowOpacityDesc",
            CreateValuePanel(CreateSlider(10, "Settings.WindowOpacity"), CreatePercentText("Settings.WindowOpacity"))));

        var sidebarPosition = new ComboBox { Width = 140, VerticalAlignment = VerticalAlignment.Center };
        sidebarPosition.Bind(ComboBox.SelectedIndexProperty, new Binding("SidebarPositionIndex"));
        sidebarPosition.Items.Add(CreateLocalizedItem("SetAppear_SidebarLeft"));
        sidebarPosition.Items.Add(CreateLocalizedItem("SetAppear_SidebarRight"));
        root.Children.Add(CreateRow("SetAppear_SidebarPosition", "SetAppear_SidebarPositionDesc", sidebarPosition));

        var multiRowTabs = new ToggleSwitch { VerticalAlignment = VerticalAlignment.Center };
        multiRowTabs.Bind(ToggleSwitch.IsCheckedProperty, new Binding("Settings.MultiRowTabs"));
        root.Children.Add(CreateRow("Dock_MultiRowTabs", "SetAppear_MultiRowTabsDesc", multiRowTabs, true));

        var windowState = new ComboBox { Width = 140, VerticalAlignment = VerticalAlignment.Center };
        windowState.Bind(ComboBox.SelectedIndexProperty, new Binding("WindowStateIndex"));
        windowState.Items.Add(CreateLocalizedItem("SetAppear_WindowStateRemember"));
        windowState.Items.Add(CreateLocalizedItem("SetAppear_WindowStateMaximized"));
        windowState.Items.Add(CreateLocalizedItem("SetAppear_WindowStateDefault"));
        root.Children.Add(CreateRow("SetAppear_WindowState", "SetAppear_WindowStateDesc", windowState));

        // Splash screen
        var splashSection = new StackPanel
        {
            Spacing = 10,
            IsVisible = SettingsViewModel.IsSplashScreenSupported
        };

        var splashStyle = new ComboBox { Width = 140, VerticalAlignment = VerticalAlignment.Center };
        splashStyle.Bind(ComboBox.SelectedIndexProperty, new Binding("SplashStyleIndex"));
        splashStyle.Items.Add(CreateLocalizedItem("SetAppear_SplashClassic"));
        splashStyle.Items.Add(CreateLocalizedItem("SetAppear_SplashTerminal"));
        splashStyle.Items.Add(CreateLocalizedItem("SetAppear_SplashConstellation"));
        splashStyle.Items.Add(CreateLocalizedItem("SetAppear_SplashPrompt"));
        splashStyle.Items.Add(CreateLocalizedItem("SetAppear_SplashMascot"));
        splashStyle.Items.Add(CreateLocalizedItem("SetAppear_SplashNone"));
        splashSection.Children.Add(CreateRow("SetAppear_SplashStyle", "SetAppear_SplashStyleDesc", splashStyle, true));

        var splashPreview = new SplashPreview
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            Width = 420
        };
        splashPreview.Bind(IsVisibleProperty, new Binding("IsSplashPreviewVisible"));
        splashPreview.Bind(SplashPreview.SplashStyleProperty, new Binding("Settings.SplashStyle"));
        splashPreview.Bind(SplashPreview.ThemeIdProperty, new Binding("ThemeId"));
        splashPreview.Bind(SplashPreview.AccentColorProperty, new Binding("AccentColor"));
        splashSection.Children.Add(splashPreview);

        root.Children.Add(splashSection);

        root.Children.Add(CreateSeparator());

        // Terminal colors
        root.Children.Add(CreateText("section-title", "SetAppear_TerminalColorsSection"));

        var colorScheme = new ComboBox { Width = 160, VerticalAlignment = VerticalAlignment.Center };
        colorScheme.Bind(ItemsControl.ItemsSourceProperty, new Binding("ColorSchemeNames"));
        colorScheme.Bind(ComboBox.SelectedIndexProperty, new Binding("ColorSchemeIndex"));
        SetLocalized(colorScheme, ComboBox.PlaceholderTextProperty, "SetAppear_ColorSchemePlaceholder");
        root.Children.Add(CreateRow("SetAppear_ColorScheme", "SetAppear_ColorSchemeDesc", colorScheme));

        root.Children.Add(CreateRow("SetAppear_Foreground", "SetAppear_ForegroundDesc",
            CreateSchemeColorField("Settings.TerminalForeground")));
        root.Children.Add(CreateRow("SetAppear_Background", "SetAppear_BackgroundDesc",
            CreateSchemeColorField("Settings.TerminalBackground")));
        root.Children.Add(CreateRow("SetAppear_CursorColor", "SetAppear_CursorColorDesc",
            CreateSchemeColorField("Settings.TerminalCursorColor")));
        root.Children.Add(CreateRow("SetAppear_SelectionColor", "SetAppear_SelectionColorDesc",
            CreateSchemeColorField("Settings.TerminalSelectionColor")));

        root.Children.Add(CreateSeparator());

        // ANSI palette
        root.Children.Add(CreateText("section-title", "SetAppear_AnsiSection"));
        root.Children.Add(CreateLabelPanel("SetAppear_Ansi16", "SetAppear_Ansi16Desc", false));
        root.Children.Add(CreateAnsiRow("SetAppear_AnsiNormal", "Settings.AnsiNormalColors"));
        root.Children.Add(CreateAnsiRow("SetAppear_AnsiBright", "Settings.AnsiBrightColors"));
    }

    /// <summary>
    /// Creates a text block styled by the given class, with its text localized and updated when the
    /// language changes.
    /// </summary>
    private static TextBlock CreateText(string styleClass, string key)
    {
        var text = new TextBlock();
        text.Classes.Add(styleClass);
        SetLocalized(text, TextBlock.TextProperty, key);
        return text;
    }

    private static Border CreateSeparator()
    {
        var separator = new Border();
        separator.Classes.Add("sep");
        return separator;
    }

    /// <summary>
    /// wrapDescription affects only the description; the label never wraps here.
    /// </summary>
    private static StackPanel CreateLabelPanel(string labelKey, string descriptionKey, bool wrapDescription)
    {
        var panel = new StackPanel { Spacing = 2 };
        panel.Children.Add(CreateText("row-label", labelKey));
        var description = CreateText("row-desc", descriptionKey);
        if (wrapDescription)
            description.TextWrapping = TextWrapping.Wrap;
        panel.Children.Add(description);
        return panel;
    }

    /// <summary>
    /// Two-column row: the label and description stretch to fill the width, and the value control
    /// sits in an auto-sized column on the right.
    /// </summary>
    private static Grid CreateRow(string labelKey, string descriptionKey, Control value, bool wrapDescription = false)
    {
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        grid.Children.Add(CreateLabelPanel(labelKey, descriptionKey, wrapDescription));
        // Only the value control is moved to column 1. The label panel stays in column 0 by
        // default.
        Grid.SetColumn(value, 1);
        grid.Children.Add(value);
        return grid;
    }

    /// <summary>
    /// Places the controls left to right, in argument order, with 8-pixel gaps.
    /// </summary>
    private static StackPanel CreateValuePanel(params Control[] children)
    {
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            VerticalAlignment = VerticalAlignment.Center
        };
        foreach (var child in children)
            panel.Children.Add(child);
        return panel;
    }

    /// <summary>
    /// Sliders always end at 100, so bound values are treated as percentages; the minimum keeps the
    /// window from going below 10 and the content background from going below 20.
    /// </summary>
    private static Slider CreateSlider(double minimum, string path)
    {
        var slider = new Slider
        {
            Width = 120,
            Minimum = minimum,
            Maximum = 100,
            VerticalAlignment = VerticalAlignment.Center
        };
        slider.Bind(Slider.ValueProperty, new Binding(path));
        return slider;
    }

    private static TextBlock CreatePercentText(string path)
    {
        var text = new TextBlock
        {
            Width = 40,
            TextAlignment = TextAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center
        };
        // Colour and font size come from resource observables, so the text follows theme resource
        // changes after it is built.
        text.Bind(TextBlock.ForegroundProperty, text.GetResourceObservable("VelaTextSecondary"));
        text.Bind(TextBlock.FontSizeProperty, text.GetResourceObservable("VelaFontSize12"));
        // Shows the bound value with a percent sign, e.g. 85 becomes "85%".
        text.Bind(TextBlock.TextProperty, new Binding(path) { StringFormat = "{0}%" });
        return text;
    }

    /// <summary>
    /// Combo boxes built from these items bind SelectedIndex, so the order in which items are added
    /// must match the index the view model expects.
    /// </summary>
    private static ComboBoxItem CreateLocalizedItem(string key)
    {
        var item = new ComboBoxItem();
        SetLocalized(item, ContentControl.ContentProperty, key);
        return item;
    }

    /// <summary>
    /// Besides the bound colour, each field offers the view model's SchemeSwatches as quick picks
    /// under a localized title.
    /// </summary>
    private static ColorPickerField CreateSchemeColorField(string path)
    {
        var field = new ColorPickerField
        {
            Width = 120,
            VerticalAlignment = VerticalAlignment.Center
        };
        field.Bind(ColorPickerField.ValueProperty, new Binding(path));
        field.Bind(ColorPickerField.SwatchesProperty, new Binding("SchemeSwatches"));
        SetLocalized(field, ColorPickerField.SwatchesTitleProperty, "ColorPicker_SchemeColors");
        return field;
    }

    /// <summary>
    /// One row of read-only 20-pixel colour squares, one for each string in the bound list.
    /// </summary>
    private static StackPanel CreateAnsiRow(string labelKey, string path)
    {
        // The fixed, unwrapped 30-pixel label keeps the normal and bright swatch rows lined up.
        var label = CreateText("row-desc", labelKey);
        label.Width = 30;
        label.TextWrapping = TextWrapping.NoWrap;
        label.VerticalAlignment = VerticalAlignment.Center;

        var swatches = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(() => new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 }),
            ItemTemplate = new FuncDataTemplate<string>((color, _) => new Border
            {
                Width = 20,
                Height = 20,
                CornerRadius = new CornerRadius(3),
                Background = ParseBrush(color)
            })
        };
        swatches.Bind(ItemsControl.ItemsSourceProperty, new Binding(path));

        var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        row.Children.Add(label);
        row.Children.Add(swatches);
        return row;
    }

    private Control CreateAccentSwatch(string color)
    {
        // CommandParameter carries the swatch's own colour string, so the shared command receives
        // the colour that was clicked.
        var swatch = new Button
        {
            Width = 20,
            Height = 20,
            Background = ParseBrush(color),
            CommandParameter = color
        };
        // The swatch sits inside an item template whose DataContext is the colour string, so the
        // command is bound through the page's own DataContext instead.
        swatch.Bind(Button.CommandProperty, new Binding("DataContext.SetAccentColorCommand") { Source = this });
        return swatch;
    }

    /// <summary>
    /// Returns null for a null or unparsable colour, which leaves that swatch with no background
    /// instead of throwing.
    /// </summary>
    private static IBrush? ParseBrush(string? color) =>
        color is not null && Color.TryParse(color, out var parsed) ? new SolidColorBrush(parsed) : null;

    /// <summary>
    /// Runs the localization markup extension by hand outside XAML; a binding result is attached so
    /// the text follows language changes, while any other result is set once as a fixed value.
    /// </summary>
    private static void SetLocalized(AvaloniaObject target, AvaloniaProperty property, string key)
    {
        var value = new LocalizeExtension(key).ProvideValue(new ValueTargetProvider(target, property));
        if (value is BindingBase binding)
            target.Bind(property, binding);
        else
            target.SetValue(property, value);
    }

    /// <summary>
    /// Minimal service provider handed to the markup extension so it can learn which object and
    /// property it targets; any requested service this class implements returns itself, and
    /// anything else returns null.
    /// </summary>
    private sealed class ValueTargetProvider : IServiceProvider, IProvideValueTarget
    {
        public ValueTargetProvider(object targetObject, object targetProperty)
        {
            TargetObject = targetObject;
            TargetProperty = targetProperty;
        }

        public object TargetObject { get; }

        public object TargetProperty { get; }

        /// <summary>
        /// For example, a request for IProvideValueTarget or IServiceProvider returns this object,
        /// while a request for any other interface returns null.
        /// </summary>
        public object? GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
    }
}
