/*
 * Puts a local file pane's view model into path editing on a left click, then focuses and selects
 * the edit box, and commits or cancels on Enter, Escape or focus loss. EditFinished is raised when
 * Enter or Escape ends editing.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using ReactiveUI.Primitives;
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class LocalPathBar : UserControl
{
	private LocalFilePaneViewModel? _viewModel;
	public event EventHandler? EditFinished;

	public LocalPathBar()
	{
		InitializeComponent();
		// The old view model is unsubscribed first, so only the current DataContext can move focus
		// here.
		DataContextChanged += (_, _) =>
		{
			if (_viewModel is not null)
				_viewModel.PathEditActivated -= OnPathEditActivated;
			_viewModel = DataContext as LocalFilePaneViewModel;
			if (_viewModel is not null)
				_viewModel.PathEditActivated += OnPathEditActivated;
		};
	}

	private void OnPathAreaPointerPressed(object? sender, PointerPressedEventArgs e)
	{
		if (_viewModel is not { } vm) return;
		var point = e.GetCurrentPoint(this);
		if (point.Properties.IsLeftButtonPressed)
		{
			vm.BeginPathEdit();
			e.Handled = true;
		}
	}

	private void OnPathEditActivated(object? sender, EventArgs e)
	{
		// Posting at Loaded priority defers focusing until pending layout work runs; the box is
		// skipped if still hidden.
		Dispatcher.UIThread.Post(() =>
		{
			var box = PathEditBox;
			if (box is not { IsVisible: true }) return;
			box.Focus();
			box.SelectAll();
		}, DispatcherPriority.Loaded);
	}

	private void OnPathEditKeyDown(object? sender, KeyEventArgs e)
	{
		if (_viewModel is not { } vm) return;
		switch (e.Key)
		{
			case Key.Enter:
				e.Handled = true;
				// EditFinished fires only if the commit ended editing; errors are swallowed,
				// leaving the box open.
				vm.CommitPathEditCommand.Execute().Subscribe(_ =>
				{
					if (!vm.IsPathEditing)
						EditFinished?.Invoke(this, EventArgs.Empty);
				}, _ => { });
				break;
			case Key.Escape:
				e.Handled = true;
				vm.CancelPathEdit();
				EditFinished?.Invoke(this, EventArgs.Empty);
				break;
		}
	}

	private void OnPathEditLostFocus(object? sender, RoutedEventArgs e)
	{
		// The guard skips cancelling when Enter or Escape already ended editing; no EditFinished
		// is raised here.
		if (_viewModel is { IsPathEditing: true })
			_viewModel.CancelPathEdit();
	}
}
