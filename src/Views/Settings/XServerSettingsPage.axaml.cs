using Avalonia.Controls;
using Avalonia.Interactivity;
using VelaShell.Services;

namespace VelaShell.Views.Settings;

public partial class XServerSettingsPage : UserControl
{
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
