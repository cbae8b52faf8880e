/*
 * A dialog window that closes with the view model's decision once its Result property is set, and
 * sends Escape to the view model's cancel command. It follows DataContext changes so that only the
 * current view model's PropertyChanged is watched.
 */
using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ReactiveUI.Primitives;
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class HostKeyPromptView : Window
{
    private HostKeyPromptViewModel? _viewModel;

    public HostKeyPromptView()
    {
        InitializeComponent();
        WindowChrome.Apply(this, WindowChromeKind.Dialog);

        // Unsubscribing from the old view model first keeps a replaced one from still closing this
        // window.
        DataContextChanged += (_, _) =>
        {
            if (_viewModel is not null) _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            _viewModel = DataContext as HostKeyPromptViewModel;
            if (_viewModel is not null) _viewModel.PropertyChanged += OnViewModelPropertyChanged;
        };
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(HostKeyPromptViewModel.Result)) return;
        var result = _viewModel?.Result;
        // A null Result leaves the window open.
        if (result is { } decision)
            this.PostClose(decision);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            // With no view model there is no decision, so the window closes without one.
            if (_viewModel is not null)
                _viewModel.CancelCommand.Execute().Subscribe();
            else
                this.PostClose();
            e.Handled = true;
            return;
        }

        base.OnKeyDown(e);
    }

    private void Header_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only a left-button press on the header starts a window drag.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            WindowMoveDrag.BeginWindowMoveDrag(this, e);
    }
}
