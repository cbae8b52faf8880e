/*
 * Routes text typed anywhere inside a scope element to type-ahead selection on a ListBox. Attach
 * registers the handler and resets the prefix whenever the list's items change. The handler
 * ignores handled input, hidden or disabled lists and typing within a TextBox. It then grows the
 * prefix, maps items to names through the supplied delegate, and selects, scrolls to and focuses
 * the match.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;

namespace VelaShell.Views;

// 把 TypeAheadSearch 接到 ListBox 上：输入发生在某个 TextBox 里时让位，那是编辑，不是查找；
// 命中项被选中、滚入视图并获得焦点。
internal sealed class TypeAheadSelection
{
    private readonly ListBox _list;
    private readonly Func<object, string> _nameOf;
    private readonly TypeAheadSearch _search;

    private TypeAheadSelection(ListBox list, Func<object, string> nameOf, TypeAheadSearch search)
    {
        _list = list;
        _nameOf = nameOf;
        _search = search;
    }

    // scope 是容纳 ListBox 的元素：输入可能落在列表之外的同级元素上，挂在 scope 上才能一并收到。
    public static void Attach(ListBox list, InputElement scope, Func<object, string> nameOf)
    {
        var typeAhead = new TypeAheadSelection(list, nameOf, new TypeAheadSearch());
        // Each Attach call creates its own search state, so two lists never share a prefix.
        scope.AddHandler(InputElement.TextInputEvent,
            typeAhead.OnTextInput,
            RoutingStrategies.Direct | RoutingStrategies.Bubble, handledEventsToo: false);

        // 列表内容变化后，已累积的词头作废。
        list.Items.CollectionChanged += (_, _) => typeAhead._search.Reset();
    }

    private void OnTextInput(object? sender, TextInputEventArgs e)
    {
        if (e.Handled || !_list.IsEffectivelyVisible || !_list.IsEffectivelyEnabled)
            return;

        // The ancestor search includes the source itself, so typing in a TextBox or in anything
        // nested inside one is left alone.
        if ((e.Source as Visual)?.FindAncestorOfType<TextBox>(true) is not null)
            return;

        string? term = _search.Append(e.Text);
        if (term is null)
            return;

        e.Handled = true;  // 已用于查找的字符不再继续传递
        // Null items become null names, which the scan skips, so positions stay aligned with
        // Items.
        IReadOnlyList<string?> names =
            _list.Items.Select(item => item is not null ? _nameOf(item) : null).ToList();
        int match = TypeAheadSearch.FindMatch(names, CurrentIndex(), term);
        if (match >= 0)
            Reveal(match);
    }

    // 当前位置：优先取键盘焦点所在容器的索引，否则退到 SelectedIndex。
    private int CurrentIndex()
    {
        // After keyboard navigation, focus can sit on an item other than the selection. A
        // container that is not from this list gives -1 and falls back to SelectedIndex, which is
        // -1 when nothing is selected.
        if ((TopLevel.GetTopLevel(_list)?.FocusManager?.GetFocusedElement() as Visual)?
                .FindAncestorOfType<ListBoxItem>(true) is { } item)
        {
            int index = this._list.IndexFromContainer(item);
            if (index >= 0)
                return index;
        }
        return _list.SelectedIndex;
    }

    // 选中、滚入视图，再把焦点交给该项的容器。
    private void Reveal(int index)
    {
        _list.SelectedIndex = index;
        _list.ScrollIntoView(index);
        // The container can be null if scrolling did not realize it; then only the selection
        // changes.
        _list.ContainerFromIndex(index)?.Focus();
    }
}
