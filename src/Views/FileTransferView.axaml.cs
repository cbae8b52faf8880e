using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using VelaShell.ViewModels;

namespace VelaShell.Views
{
    /// <summary>
    /// Inline (non-window) transfer overlay. Sized to content up to a height
    /// cap at which the list scrolls.
    /// </summary>
    public partial class FileTransferView : UserControl
    {
        /// <summary>
        /// Rows, drag offset and visibility all come from a FileTransferViewModel DataContext; the
        /// handlers below do nothing when the DataContext is anything else.
        /// </summary>
        public FileTransferView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hover over the drag header is reported to the view model so it can track pointer state.
        /// </summary>
        private void OnDragHandlePointerEntered(object? sender, PointerEventArgs e)
            => (DataContext as FileTransferViewModel)?.SetPointerOver(true);

        private void OnDragHandlePointerExited(object? sender, PointerEventArgs e)
            => (DataContext as FileTransferViewModel)?.SetPointerOver(false);
    }
}
