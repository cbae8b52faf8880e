/*
 * Code-behind for a settings page whose browse buttons open pickers and copy the chosen path into
 * text boxes. Each handler passes its async work to FireAndForget.Run with a label naming the
 * handler. A null pick leaves the box as it was.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using VelaShell.Core.Models;
using VelaShell.Resources;
using VelaShell.Services;

namespace VelaShell.Views.Settings;

/// <summary>
/// 传输设置页（Downloads）。从旧 TransferDialog 抽出：默认下载目录 + 5 个子对话框
/// （远程编辑器 / 双击动作 / 冲突策略 / 带宽 / 日志）全部铺平到页面里。
/// </summary>
public partial class TransferSettingsPage : UserControl
{
    public TransferSettingsPage()
    {
        InitializeComponent();
        // An empty box shows the resolved Downloads path only as a hint; the Text value stays
        // empty.
        DownloadDirBox.PlaceholderText = UserPathResolver.Downloads;
    }

    // ---------- 默认下载目录 ----------
    private void BrowseDownloadDir_Click(object? sender, RoutedEventArgs e)
    {
        FireAndForget.Run(async () =>
        {
            var directory = await PickDirectoryAsync(Strings.SetTransfer_BrowseDownloadDlgTitle, DownloadDirBox?.Text);
            // The box is checked again after the await, alongside the picked directory.
            if (directory is not null && DownloadDirBox is not null) DownloadDirBox.Text = directory;
        }, "BrowseDownloadDir_Click");
    }

    // ---------- 远程编辑器 ----------
    private void BrowseEditor_Click(object? sender, RoutedEventArgs e)
    {
        FireAndForget.Run(async () =>
        {
            // The filter offers only *.exe files as editor choices.
            var file = await PickOpenFileAsync(
                Strings.TransferEditorDlgTitle,
                new(Strings.TransferEditorFilter, ["*.exe"]));
            if (file is not null && EditorPathBox is not null) EditorPathBox.Text = file;
        }, "BrowseEditor_Click");
    }
}
