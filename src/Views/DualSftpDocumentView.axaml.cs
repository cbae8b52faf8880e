/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace VelaShell.Views;

public partial class DualSftpDocumentView : UserControl
{
    public DualSftpDocumentView()
    {
        InitializeComponent();
    }
}
