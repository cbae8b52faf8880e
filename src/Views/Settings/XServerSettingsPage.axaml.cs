using Avalonia.Controls;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using VelaShell.Services;

namespace VelaShell.Views.Settings;

public partial class XServerSettingsPage : UserControl
{
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal ComboBox EngineCombo;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal TextBlock DetectionText;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal TextBox ExecutableBox;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal ComboBox DisplayNumberCombo;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal ComboBox WindowModeCombo;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal ToggleSwitch CompositingManagerToggle;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal ToggleSwitch ShowSourceToggle;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal ToggleSwitch ClipboardToggle;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal ComboBox KeyboardLayoutCombo;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal ToggleSwitch HostInputMethodToggle;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal ToggleSwitch RestrictForwardedToggle;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal ToggleSwitch DisplayPerSessionToggle;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal ToggleSwitch ListenTcpToggle;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal ComboBox KeyboardModelCombo;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal TextBox ExtraArgumentsBox;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal Button HelpButton;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    internal SelectableTextBlock CommandPreviewText;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.4.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
            AvaloniaXamlLoader.Load(this);

        var nameScope = this.FindNameScope();
        EngineCombo = nameScope?.Find<ComboBox>("EngineCombo");
        DetectionText = nameScope?.Find<TextBlock>("DetectionText");
        ExecutableBox = nameScope?.Find<TextBox>("ExecutableBox");
        DisplayNumberCombo = nameScope?.Find<ComboBox>("DisplayNumberCombo");
        WindowModeCombo = nameScope?.Find<ComboBox>("WindowModeCombo");
        CompositingManagerToggle = nameScope?.Find<ToggleSwitch>("CompositingManagerToggle");
        ShowSourceToggle = nameScope?.Find<ToggleSwitch>("ShowSourceToggle");
        ClipboardToggle = nameScope?.Find<ToggleSwitch>("ClipboardToggle");
        KeyboardLayoutCombo = nameScope?.Find<ComboBox>("KeyboardLayoutCombo");
        HostInputMethodToggle = nameScope?.Find<ToggleSwitch>("HostInputMethodToggle");
        RestrictForwardedToggle = nameScope?.Find<ToggleSwitch>("RestrictForwardedToggle");
        DisplayPerSessionToggle = nameScope?.Find<ToggleSwitch>("DisplayPerSessionToggle");
        ListenTcpToggle = nameScope?.Find<ToggleSwitch>("ListenTcpToggle");
        KeyboardModelCombo = nameScope?.Find<ComboBox>("KeyboardModelCombo");
        ExtraArgumentsBox = nameScope?.Find<TextBox>("ExtraArgumentsBox");
        HelpButton = nameScope?.Find<Button>("HelpButton");
        CommandPreviewText = nameScope?.Find<SelectableTextBlock>("CommandPreviewText");
    }

    public XServerSettingsPage()
    {
        InitializeComponent();
    }

    private void BrowseExecutable_Click(object? sender, RoutedEventArgs e)
    {
        FireAndForget.Run(async () =>
        {
            if (TopLevel.GetTopLevel(this)?.StorageProvider is null)
                return;

            var files = await TopLevel.GetTopLevel(this)!.StorageProvider.OpenFilePickerAsync(new Avalonia.Platform.Storage.FilePickerOpenOptions
            {
                Title = "选择 X Server 可执行文件",
                FileTypeFilter =
                [
                    new Avalonia.Platform.Storage.FilePickerFileType("可执行文件") { Patterns = ["*.exe", "*.bat", "*.cmd"] },
                    new Avalonia.Platform.Storage.FilePickerFileType("所有文件") { Patterns = ["*.*"] }
                ],
                AllowMultiple = false
            });

            if (files.Count > 0 && this.DataContext is ViewModels.Settings.XServerSettingsPageViewModel vm)
                vm.ExecutablePath = files[0].Path.LocalPath;
        }, nameof(BrowseExecutable_Click));
    }

    private void Help_Click(object? sender, RoutedEventArgs e)
    {
        FireAndForget.Run(async () =>
        {
            if (this.DataContext is ViewModels.Settings.XServerSettingsPageViewModel vm)
                await vm.OpenDocumentationAsync();
        }, nameof(Help_Click));
    }
}
