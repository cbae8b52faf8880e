/*
 * Avalonia user control whose code-behind only loads its markup layout.
 */
using Avalonia.Controls;
using Avalonia.Input;
using VelaShell.Presentation.ViewModels;
namespace VelaShell.Views;
public partial class ToastHostView : UserControl
{
    /// <summary>
    /// InitializeComponent builds the control tree declared in the paired markup.
    /// </summary>
    public ToastHostView() { InitializeComponent(); }
}
