/*
 * Lends this view's disconnect confirmation to whichever XServerToggleViewModel is its
 * DataContext, and takes it back from the previous one when the DataContext changes.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class XServerPanelView : UserControl
{
    private readonly Func<string, Task<bool>> _confirmDisconnect;
    private XServerToggleViewModel? _viewModel;

    public XServerPanelView()
    {
        InitializeComponent();
        // Cache one delegate instance so the ReferenceEquals check in OnDataContextChanged can recognise it later.
        _confirmDisconnect = ConfirmDisconnectAsync;
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        // Clears the old view model's callback only if it is still this view's delegate, so a
        // callback set elsewhere stays.
        if (_viewModel is { } previous
            && ReferenceEquals(previous.ConfirmDisconnectAsync, _confirmDisconnect))
        {
            previous.ConfirmDisconnectAsync = null;
        }

        // A null or other DataContext leaves nothing attached.
        _viewModel = DataContext as XServerToggleViewModel;

        if (_viewModel is { } viewModel)
        {
            viewModel.ConfirmDisconnectAsync = _confirmDisconnect;
        }
    }
}
