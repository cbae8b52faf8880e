/*
 * Code-behind for the session edit form; it only loads the markup.
 */
using Avalonia.Controls;

namespace VelaShell.Views;

public partial class ProfileDialogView : UserControl
{
    public ProfileDialogView() => InitializeComponent();
}
