/*
 * Each time a dual SFTP view model becomes the data context, its conflict question is routed to
 * the single-pane SFTP view's dialog, with this view as owner.
 */
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class DualSftpDocumentView
{
    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is DualSftpDocumentViewModel vm)
            vm.AskConflict = name => SftpDocumentView.AskConflictAsync(this, name);
    }
}
