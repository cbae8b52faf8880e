using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using VelaShell.Docking.Models;
using VelaShell.Localization;

namespace VelaShell.Docking.Controls;

/// <summary>
/// 普通下沉插件 Tab。
///
/// 右键菜单与关闭/取消固定按钮的点击处理集中在 <see cref="DockTabItemBase"/> 基类。
/// </summary>
public partial class PluginDockTabItem : DockTabItemBase
{
    /// <summary>
    /// Click handlers named in the XAML (close, pin, split, multi-row) must exist on
    /// DockTabItemBase, or loading fails.
    /// </summary>
    public PluginDockTabItem()
    {
        InitializeComponent();
    }
}
