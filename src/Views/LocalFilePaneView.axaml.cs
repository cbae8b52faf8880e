using Avalonia.Controls;

namespace VelaShell.Views;

/// <summary>The local pane of an SFTP tab: the path bar over the file list.</summary>
public partial class LocalFilePaneView : UserControl
{
    public LocalFilePaneView() => InitializeComponent();
}
