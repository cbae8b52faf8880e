/*
 * Runs the session import dialog for the SessionImportViewModel found in DataContext. When the
 * window opens, it subscribes to the import command's results and starts the view model's
 * asynchronous load. A non-null import outcome closes the window with that outcome. Escape and the
 * cancel button close it with null, and Enter runs the import when the command allows it. Each
 * source's browse button picks a file or folder and adds it as a custom source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;

using ReactiveUI.Primitives;

using VelaShell.Core.Import;
using VelaShell.Localization;
using VelaShell.Presentation.ViewModels;
using VelaShell.Services;

namespace VelaShell.Views;

/// <summary>
/// 会话导入窗口：按来源列出可导入的候选会话，勾选后导入。
/// 右下角 <c>取消</c> 与标题栏 <c>✕</c> 均经
/// <see cref="WindowCloseExtensions.PostClose"/> 以 null 关闭；导入完成后以导入结果关闭。
/// </summary>
public partial class SessionImportView : Window
{
    public SessionImportView()
    {
        InitializeComponent();
        // 无系统标题栏，由 WindowChrome 提供对话框样式的窗口外框
        WindowChrome.Apply(this, WindowChromeKind.Dialog);

        // Loading is deferred to Opened, so the DataContext read is the one present when the
        // window is shown rather than at construction.
        Opened += OnOpened;
    }

    private void OnOpened(object? sender, EventArgs e) =>
        // 扫描涉及文件 I/O，异步进行，不阻塞 UI 线程
        FireAndForget.Run(() =>
        {
            if (DataContext is not SessionImportViewModel vm)
            {
                return Task.CompletedTask;
            }
            // The subscription is made before LoadAsync, so any later import result reaches
            // OnImportCompleted.
            vm.ImportCommand.Subscribe(OnImportCompleted);
            return vm.LoadAsync();
        }, nameof(OnOpened));

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Escape 视同取消（PostClose(null)）
        if (e.Key == Key.Escape)
        {
            this.PostClose(null);
            e.Handled = true;
            return;
        }
        // Enter：导入命令可执行时直接执行，否则照常传递按键
        if (e.Key == Key.Enter)
        {
            // The ICommand cast exposes CanExecute, so when the import is unavailable Enter falls
            // through to base handling.
            if (DataContext is SessionImportViewModel vm && ((ICommand)vm.ImportCommand).CanExecute(null))
            {
                // The empty Subscribe is what starts execution; the result itself still arrives
                // through the subscription made in OnOpened.
                vm.ImportCommand.Execute().Subscribe();
                e.Handled = true;
                return;
            }
        }
        base.OnKeyDown(e);
    }

    /// <summary>XAML 引用：标题栏左键按下则起系统级窗口拖拽（无系统标题栏时的拖动入口）。</summary>
    private void Header_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            WindowMoveDrag.BeginWindowMoveDrag(this, e);
        }
    }

    private void Cancel_Click(object? sender, RoutedEventArgs e) => this.PostClose(null);

    private void Browse_Click(object? sender, RoutedEventArgs e) =>
        // 按来源类型弹出文件或目录选择器，选中后加入自定义来源
        FireAndForget.Run(async () =>
        {
            // The clicked button's own DataContext identifies which source row was browsed.
            if (DataContext is not SessionImportViewModel vm ||
                (sender as Control)?.DataContext is not SessionImportSourceViewModel source)
            {
                return;
            }
            string title = VelaStrings.Get("XImport_PickSourceTitle");
            // Only Folder sources get a folder picker; every other kind opens a file picker.
            string? path = source.Source.Kind switch
            {
                SessionImportSourceKind.Folder =>
                    await PickFolderAsync(title),
                _ =>
                    await PickFileAsync(title)
            };
            // Path is null when the picker is cancelled or the chosen item has no local path, and
            // then nothing is added.
            if (path is not null)
            {
                vm.AddCustomSource(path);
            }
        }, nameof(Browse_Click));

    private async Task<string?> PickFolderAsync(string title)
    {
        IReadOnlyList<IStorageFolder> picks = await StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = title,
            SuggestedStartLocation = await StorageDefaults.HomeAsync(this),
            AllowMultiple = false
        });
        IStorageFolder? folder = picks.FirstOrDefault();
        return folder?.TryGetLocalPath();
    }

    private async Task<string?> PickFileAsync(string title)
    {
        IReadOnlyList<IStorageFile> picks = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = title,
            SuggestedStartLocation = await StorageDefaults.HomeAsync(this),
            AllowMultiple = false
        });
        IStorageFile? file = picks.FirstOrDefault();
        return file?.TryGetLocalPath();
    }

    private void OnImportCompleted(SessionImportOutcome? outcome)
    {
        // A null outcome leaves the window open.
        if (outcome is not null)
        {
            this.PostClose(outcome);
        }
    }
}
