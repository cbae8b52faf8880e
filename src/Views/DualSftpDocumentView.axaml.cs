using AvaloniaUserControl = Avalonia.Controls.UserControl;

namespace VelaShell.Views;

public partial class DualSftpDocumentView : AvaloniaUserControl
{
    /// <summary>
    /// Both panes bind LeftBrowser and RightBrowser from the view model.
    /// </summary>
    public DualSftpDocumentView()
    {
        // Passing true also attaches dev tools in debug builds.
        InitializeComponent(true);
    }
}
