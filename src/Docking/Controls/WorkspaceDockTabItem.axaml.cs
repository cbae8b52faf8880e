/*
 * Tab control for docked workspaces that loads its paired AXAML markup when constructed and
 * exposes the name of a multi-row tabs menu item.
 */
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Layout;
using VelaShell.Localization;

namespace VelaShell.Docking.Controls;

/// <summary>
/// 工作区 Tab 项（自定义模板，内置状态指示和关闭按钮）
/// </summary>
public partial class WorkspaceDockTabItem : DockTabItemBase
{
    /// <summary>
    /// Internal, so this name is visible only inside this assembly.
    /// </summary>
    internal const string MultiRowTabsMenuItemName = "MultiRowTabsMenuItem";

    public WorkspaceDockTabItem()
    {
        // Builds the markup-defined content for this instance.
        InitializeComponent();
    }
}
