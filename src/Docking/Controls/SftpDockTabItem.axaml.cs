/*
 * Dock tab control with no logic of its own beyond loading its markup layout.
 */
using Avalonia.Controls;
using Avalonia.Styling;
using ReactiveUI;
using VelaShell.Docking;
using VelaShell.Localization;

namespace VelaShell.Docking.Controls;

/// <summary>SFTP 文档标签。</summary>
public partial class SftpDockTabItem : DockTabItemBase
{
    public SftpDockTabItem()
    {
        // Builds the visual tree declared in the matching .axaml file.
        InitializeComponent();
    }
}
