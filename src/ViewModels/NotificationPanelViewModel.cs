using System.Collections.ObjectModel;
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Behaviors;
using VelaShell.Core.Resources;

namespace VelaShell.ViewModels;

/// <summary>The notification centre: a list of messages that stay until read or removed.</summary>
public sealed class NotificationPanelViewModel : ReactiveObject, IDraggablePanel
{
    private readonly ObservableCollection<NotificationItemViewModel> _all = [];
    private bool _showUnreadOnly;
    private bool _isOpen;
    private double _offsetX;
    private double _offsetY;

    public NotificationPanelViewModel()
    {
        _all.CollectionChanged += (_, _) => Refresh();
        MarkAllReadCommand = ReactiveCommand.Create(() =>
        {
            foreach (var item in _all)
                item.IsUnread = false;
            Refresh();
        });
        ClearAllCommand = ReactiveCommand.Create(() => _all.Clear());
        CloseCommand = ReactiveCommand.Create(() => { IsOpen = false; });
        OpenCommand = ReactiveCommand.Create<Guid>(id =>
        {
            if (_all.FirstOrDefault(i => i.Id == id) is not { } item)
                return;
            item.IsUnread = false;
            Refresh();
            item.Action?.Invoke();
        });
        RemoveCommand = ReactiveCommand.Create<Guid>(id => _all.Remove(_all.First(i => i.Id == id)));
    }

    public double OffsetX { get => _offsetX; set => this.RaiseAndSetIfChanged(ref _offsetX, value); }
    public double OffsetY { get => _offsetY; set => this.RaiseAndSetIfChanged(ref _offsetY, value); }
    public bool IsOpen { get => _isOpen; set => this.RaiseAndSetIfChanged(ref _isOpen, value); }

    public bool ShowUnreadOnly
    {
        get => _showUnreadOnly;
        set
        {
            this.RaiseAndSetIfChanged(ref _showUnreadOnly, value);
            Refresh();
        }
    }

    public IEnumerable<NotificationItemViewModel> Items => ShowUnreadOnly ? _all.Where(i => i.IsUnread).ToList() : _all.ToList();
    public int UnreadCount => _all.Count(i => i.IsUnread);
    public bool HasUnread => UnreadCount > 0;
    public bool IsEmpty => !Items.Any();
    public string EmptyText => Strings.Get(ShowUnreadOnly ? "Notify_EmptyUnread" : "Notify_Empty");

    public ReactiveCommand<RxVoid, RxVoid> MarkAllReadCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> ClearAllCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> CloseCommand { get; }
    public ReactiveCommand<Guid, RxVoid> OpenCommand { get; }
    public ReactiveCommand<Guid, RxVoid> RemoveCommand { get; }

    public NotificationItemViewModel Post(string source, string title, string message = "", bool isWarning = false,
        string? actionLabel = null, string? actionDetail = null, Action? action = null)
    {
        var item = new NotificationItemViewModel(source, title, message, isWarning, actionLabel, actionDetail, action);
        _all.Insert(0, item);
        return item;
    }

    private void Refresh()
    {
        this.RaisePropertyChanged(nameof(Items));
        this.RaisePropertyChanged(nameof(UnreadCount));
        this.RaisePropertyChanged(nameof(HasUnread));
        this.RaisePropertyChanged(nameof(IsEmpty));
        this.RaisePropertyChanged(nameof(EmptyText));
    }
}

public sealed class NotificationItemViewModel(
    string source, string title, string message, bool isWarning, string? actionLabel, string? actionDetail, Action? action)
    : ReactiveObject
{
    private bool _isUnread = true;

    public Guid Id { get; } = Guid.NewGuid();
    public DateTime Time { get; } = DateTime.Now;
    public string SourceLabel { get; } = source;
    public string Title { get; } = title;
    public string Message { get; } = message;
    public bool HasMessage => Message.Length > 0;
    public bool IsWarning { get; } = isWarning;
    public string TimeText => Time.ToString("HH:mm");
    public bool IsUnread { get => _isUnread; set => this.RaiseAndSetIfChanged(ref _isUnread, value); }
    public string ActionLabel { get; } = actionLabel ?? "";
    public string ActionDetail { get; } = actionDetail ?? "";
    public bool HasAction => Action is not null;
    public bool HasActionDetail => ActionDetail.Length > 0;
    public Action? Action { get; } = action;
}
