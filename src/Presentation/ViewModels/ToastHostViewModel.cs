/*
 * Backs the toast overlay. Show adds a toast and starts a one-shot timer that removes it after
 * DefaultDuration. The close button and the action button both go through Dismiss, and HasToasts
 * follows the collection.
 */
using System.Collections.ObjectModel;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace VelaShell.Presentation.ViewModels;

public enum ToastKind
{
    Info,
    Warning,
    Error
}

/// <summary>Short messages stacked over the window's corner; each goes away by itself after a while.</summary>
public sealed class ToastHostViewModel : ReactiveObject
{
    public static readonly TimeSpan DefaultDuration = TimeSpan.FromSeconds(6);

    public ToastHostViewModel()
    {
        Toasts.CollectionChanged += (_, _) => this.RaisePropertyChanged(nameof(HasToasts));
        DismissCommand = ReactiveCommand.Create<ToastViewModel>(Dismiss);
        RunActionCommand = ReactiveCommand.Create<ToastViewModel>(toast =>
        {
            // The toast is dismissed before its action runs, so it is gone even if the action
            // throws.
            Dismiss(toast);
            toast.Action?.Invoke();
        });
    }

    public ObservableCollection<ToastViewModel> Toasts { get; } = [];
    public bool HasToasts => Toasts.Count > 0;
    public ReactiveCommand<ToastViewModel, RxVoid> DismissCommand { get; }
    public ReactiveCommand<ToastViewModel, RxVoid> RunActionCommand { get; }

    public ToastViewModel Show(string message, ToastKind kind = ToastKind.Info, string? actionText = null, Action? action = null)
    {
        var toast = new ToastViewModel(message, kind, actionText, action);
        Toasts.Add(toast);
        // The timer always fires once after six seconds. If the toast was already dismissed,
        // Remove finds nothing and the call does nothing.
        DispatcherTimer.RunOnce(() => Dismiss(toast), DefaultDuration);
        return toast;
    }

    public void Dismiss(ToastViewModel toast) => Toasts.Remove(toast);
}

public sealed class ToastViewModel(string message, ToastKind kind, string? actionText, Action? action)
{
    public string Message { get; } = message;
    public ToastKind Kind { get; } = kind;
    public bool IsInfo => Kind == ToastKind.Info;
    public bool IsWarning => Kind == ToastKind.Warning;
    public bool IsError => Kind == ToastKind.Error;
    public string ActionText { get; } = actionText ?? "";
    /// <summary>
    /// The action button appears only when there is both an action and non-empty text for it.
    /// </summary>
    public bool HasAction => Action is not null && ActionText.Length > 0;
    public Action? Action { get; } = action;
}
