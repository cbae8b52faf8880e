using VelaShell.Core.Models;
using System.Collections.ObjectModel;
using Avalonia.Layout;
using ReactiveUI;
using VelaShell.Docking.ViewModels;
using VelaShell.Services;

namespace VelaShell.Docking;

public enum DockTabsPosition
{
    Top,
    Left,
    Right
}

/// <summary>A node of the workspace layout: a pane of tabs, or a split of two nodes.</summary>
public abstract class DockNode
{
    public DockSplit? Parent { get; internal set; }
}

public sealed class DockPane : DockNode
{
    public ObservableCollection<DockTabViewModel> Documents { get; } = [];
    public DockTabViewModel? Selected { get; internal set; }
}

public sealed class DockSplit(Orientation orientation, DockNode first, DockNode second) : DockNode
{
    public Orientation Orientation { get; } = orientation;
    public DockNode First { get; internal set; } = first;
    public DockNode Second { get; internal set; } = second;
}

/// <summary>
/// The documents of the main window, laid out in panes. Pinned tabs stay first in their pane and
/// survive the bulk close commands; a pane left empty by a close or a split folds into its sibling.
/// </summary>
public sealed class DockWorkspace : ReactiveObject
{
    private readonly ISettingsService _settings;
    private DockPane _activePane;
    private DockPane? _maximizedPane;
    private DockTabsPosition _tabsPosition;

    public DockWorkspace(ISettingsService settings)
    {
        _settings = settings;
        _activePane = new DockPane();
        Root = _activePane;
        settings.Settings.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName is nameof(AppSettings.MultiRowTabs) or nameof(AppSettings.TabBarMode))
                OnChanged();
        };
    }

    /// <summary>Raised after every change of the layout, the tabs or the selection.</summary>
    public event EventHandler? LayoutChanged;

    public DockNode Root { get; private set; }
    public DockPane? MaximizedPane => _maximizedPane;
    public DockTabsPosition TabsPosition => _tabsPosition;
    public bool MultiRowTabs => _settings.Settings.MultiRowTabs;
    public AppTabBarMode TabBarMode => _settings.Settings.TabBarMode;
    public DockTabViewModel? ActiveDocument => _activePane.Selected;

    public IEnumerable<DockPane> Panes => PanesOf(Root);
    public IEnumerable<DockTabViewModel> Documents => Panes.SelectMany(p => p.Documents);

    public void Open(DockTabViewModel document)
    {
        _activePane.Documents.Add(document);
        Select(document);
    }

    /// <summary>Puts <paramref name="replacement"/> where <paramref name="document"/> stands, closing the latter.</summary>
    public void Replace(DockTabViewModel document, DockTabViewModel replacement)
    {
        if (PaneOf(document) is not { } pane)
        {
            replacement.OnClosed();
            return;
        }
        replacement.IsPinned = document.IsPinned;
        pane.Documents[pane.Documents.IndexOf(document)] = replacement;
        if (pane.Selected == document)
            pane.Selected = replacement;
        document.OnClosed();
        OnChanged();
    }

    public void Select(DockTabViewModel document)
    {
        if (PaneOf(document) is not { } pane)
            return;
        pane.Selected = document;
        _activePane = pane;
        OnChanged();
    }

    public void RequestClose(DockTabViewModel document) => Close([document]);

    public void CloseOthers(DockTabViewModel document) => CloseInPane(document, (d, _) => d != document);

    public void CloseAll(DockTabViewModel document) => CloseInPane(document, (_, _) => true);

    public void CloseLeft(DockTabViewModel document) => CloseInPane(document, (_, i) => i < 0);

    public void CloseRight(DockTabViewModel document) => CloseInPane(document, (_, i) => i > 0);

    public void Pin(DockTabViewModel document) => SetPinned(document, true);

    public void Unpin(DockTabViewModel document) => SetPinned(document, false);

    /// <summary>Moves the document into a new pane beside its own; a pane needs a second tab to split.</summary>
    public void Split(DockTabViewModel document, Orientation orientation)
    {
        if (PaneOf(document) is not { Documents.Count: > 1 } pane)
            return;
        RemoveFromPane(pane, document);
        var added = new DockPane();
        added.Documents.Add(document);
        added.Selected = document;
        var split = new DockSplit(orientation, pane, added) { Parent = pane.Parent };
        ReplaceNode(pane, split);
        pane.Parent = added.Parent = split;
        _activePane = added;
        _maximizedPane = null;
        OnChanged();
    }

    public void ToggleMaximizePane(DockTabViewModel document)
    {
        if (PaneOf(document) is not { } pane)
            return;
        _maximizedPane = _maximizedPane == pane ? null : pane;
        OnChanged();
    }

    public void SetTabsPosition(DockTabsPosition position)
    {
        _tabsPosition = position;
        OnChanged();
    }

    public void ToggleMultiRowTabs()
    {
        _settings.Settings.MultiRowTabs = !_settings.Settings.MultiRowTabs;
    }

    public DockPane? PaneOf(DockTabViewModel document) => Panes.FirstOrDefault(p => p.Documents.Contains(document));

    private void CloseInPane(DockTabViewModel document, Func<DockTabViewModel, int, bool> match)
    {
        if (PaneOf(document) is not { } pane)
            return;
        var at = pane.Documents.IndexOf(document);
        Close(pane.Documents.Where((d, i) => !d.IsPinned && match(d, i - at)).ToList());
    }

    private void Close(IReadOnlyList<DockTabViewModel> documents)
    {
        foreach (var document in documents)
        {
            if (PaneOf(document) is not { } pane)
                continue;
            RemoveFromPane(pane, document);
            document.OnClosed();
            if (pane.Documents.Count == 0 && pane.Parent is not null)
                Fold(pane);
        }
        OnChanged();
    }

    private void SetPinned(DockTabViewModel document, bool pinned)
    {
        if (PaneOf(document) is not { } pane)
            return;
        pane.Documents.Remove(document);
        document.IsPinned = pinned;
        pane.Documents.Insert(pane.Documents.Count(d => d.IsPinned), document);
        OnChanged();
    }

    private void RemoveFromPane(DockPane pane, DockTabViewModel document)
    {
        var at = pane.Documents.IndexOf(document);
        pane.Documents.RemoveAt(at);
        if (pane.Selected == document)
            pane.Selected = pane.Documents.Count == 0 ? null : pane.Documents[Math.Min(at, pane.Documents.Count - 1)];
    }

    private void Fold(DockPane pane)
    {
        var split = pane.Parent!;
        var sibling = split.First == pane ? split.Second : split.First;
        ReplaceNode(split, sibling);
        sibling.Parent = split.Parent;
        if (_maximizedPane == pane)
            _maximizedPane = null;
        if (_activePane == pane)
            _activePane = PanesOf(sibling).First();
    }

    private void ReplaceNode(DockNode node, DockNode replacement)
    {
        if (node.Parent is not { } parent)
            Root = replacement;
        else if (parent.First == node)
            parent.First = replacement;
        else
            parent.Second = replacement;
    }

    private static IEnumerable<DockPane> PanesOf(DockNode node) => node switch
    {
        DockPane pane => [pane],
        DockSplit split => PanesOf(split.First).Concat(PanesOf(split.Second)),
        _ => []
    };

    private void OnChanged()
    {
        LayoutChanged?.Invoke(this, EventArgs.Empty);
        this.RaisePropertyChanged(nameof(ActiveDocument));
    }
}
