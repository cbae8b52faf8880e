/*
 * Lays out an ItemsControl's items as a grid of fixed-size tiles, or as one full-width column, and
 * creates containers only for rows near the visible area. Measure works out tile width and column
 * count, recycles containers leaving the range and realizes those entering it. Arrange places each
 * registered container at its grid cell. Collection changes shift or discard containers by index.
 * A container leaving the range is pooled by its recycle key, kept as the focused container, or
 * held as the ScrollIntoView target until a layout pass takes it over.
 */
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;

namespace VelaShell.Views;

// 固定格宽（或单列列表）的虚拟化面板：只物化可见区上下各多一行范围内的项，
// 出区容器按回收键入池复用；键盘焦点所在的容器与 ScrollIntoView 临时物化的容器
// 可以位于可见区之外，单独登记。
public sealed class VirtualizingTilePanel : VirtualizingPanel
{
    public static readonly StyledProperty<double> ItemWidthProperty =
        AvaloniaProperty.Register<VirtualizingTilePanel, double>(nameof(ItemWidth), double.NaN);

    public static readonly StyledProperty<double> ItemHeightProperty =
        AvaloniaProperty.Register<VirtualizingTilePanel, double>(nameof(ItemHeight), 28d);

    // 容器回收键：ItemIsOwnContainer 表示项即其自身容器；null 表示容器不入池复用
    private static readonly AttachedProperty<object?> RecycleKeyProperty =
        AvaloniaProperty.RegisterAttached<VirtualizingTilePanel, Control, object?>("RecycleKey");

    /// <summary>
    /// Sentinel stored in RecycleKeyProperty and compared by reference to mark controls that serve
    /// as their own containers.
    /// </summary>
    private static readonly object ItemIsOwnContainer = new();

    private const double InitialRealizeHeight = 1000;
    private Rect _viewport;  // 本面板合法可见区：有效视口 ∩ 自身 bounds
    private double _tileWidth;
    private int _columns = 1;
    /// <summary>
    /// Set during measure and arrange so that ScrollIntoView returns null instead of re-entering
    /// layout.
    /// </summary>
    private bool _isInLayout;

    // 容器区间 (-1,-1) 为空集 [first, last]
    // 另外聚焦项与 ScrollIntoView 保底容器这两个例外物化在区间外，单独登记
    private readonly Dictionary<int, Control> _realized = new();
    /// <summary>
    /// One stack per generator recycle key, so a container is reused only for an item that asks for
    /// the same key.
    /// </summary>
    private readonly Dictionary<object, Stack<Control>> _recyclePool = new();
    private (int First, int Last) _realizedRange = (-1, -1);
    private Control? _focusedElement;
    private int _focusedIndex = -1;
    private Control? _scrollToElement;
    private int _scrollToIndex = -1;

    static VirtualizingTilePanel()
    {
        // Changing either size remeasures, which recomputes the columns and the realized range.
        AffectsMeasure<VirtualizingTilePanel>(ItemWidthProperty, ItemHeightProperty);
    }

    public VirtualizingTilePanel()
    {
        // The handler invalidates measure only when the realized row range actually moves.
        EffectiveViewportChanged += OnEffectiveViewportChanged;
    }

    // > 0 = 固定格宽；NaN 或 ≤ 0 = 列表模式：单列，占满宽度
    public double ItemWidth
    {
        get => GetValue(ItemWidthProperty);
        set => SetValue(ItemWidthProperty, value);
    }

    // 行高；≤ 0 时按 28 计
    public double ItemHeight
    {
        get => GetValue(ItemHeightProperty);
        set => SetValue(ItemHeightProperty, value);
    }

    public int Columns => _columns;
    /// <summary>
    /// Infinity also counts as list mode, because IsFinite rejects it just as it rejects NaN.
    /// </summary>
    private bool IsList => !double.IsFinite(ItemWidth) || ItemWidth <= 0;
    private double TileHeight => ItemHeight > 0 ? ItemHeight : 28d;

    // 框选用：两角点所围矩形覆盖的项索引
    internal IReadOnlyList<int> IndicesInRect(Point corner1, Point corner2)
        => TileGridMath.IndicesInRect(corner1.X, corner1.Y, corner2.X, corner2.Y, _tileWidth, TileHeight, _columns, Items.Count);

    protected override Size MeasureOverride(Size availableSize)
        => MeasureGrid(availableSize, IsList);

    protected override Size ArrangeOverride(Size finalSize)
    {
        // In list mode the tile width follows the arranged width, which can differ from the width
        // used during measure when that width was unbounded.
        if (IsList)
            _tileWidth = finalSize.Width;

        _isInLayout = true;
        try
        {
            foreach (var (index, element) in _realized)
                element.Arrange(TileRect(index));

            // The focused and scroll-to containers are arranged at their own cells even outside
            // the range, so focus and BringIntoView act on correct positions.
            if (_focusedElement is not null && _focusedIndex >= 0)
                _focusedElement.Arrange(TileRect(_focusedIndex));

            if (_scrollToElement is not null && _scrollToIndex >= 0)
                _scrollToElement.Arrange(TileRect(_scrollToIndex));
        }
        finally
        {
            _isInLayout = false;
        }

        return finalSize;
    }

    protected override void OnItemsChanged(IReadOnlyList<object?> items, NotifyCollectionChangedEventArgs e)
    {
        InvalidateMeasure();

        switch (e.Action)
        {
            // For example, inserting 2 items at index 5 moves the container at 7 to 9 and leaves
            // indices below 5 unchanged.
            case NotifyCollectionChangedAction.Add when e.NewItems is not null:
                {
                    int start = e.NewStartingIndex, count = e.NewItems.Count;
                    Remap(index => index >= start ? index + count : index);
                    break;
                }
            case NotifyCollectionChangedAction.Remove when e.OldItems is not null:
                {
                    int start = e.OldStartingIndex, count = e.OldItems.Count;
                    // For example, removing 3 items at index 4 discards the containers at 4, 5 and
                    // 6, and shifts the one at 8 to 5.
                    Remap(index => index < start ? index : index < start + count ? -1 : index - count);
                    break;
                }
            case NotifyCollectionChangedAction.Replace when e.OldItems is not null:
                {
                    int start = e.OldStartingIndex, count = e.OldItems.Count;
                    // Indices stay the same, but containers of replaced items are discarded
                    // because they were prepared for the old items.
                    Remap(index => index >= start && index < start + count ? -1 : index);
                    break;
                }
            default:
                // Move/Reset 等无法增量修正时，丢弃全部容器
                Remap(static _ => -1);
                break;
        }
    }

    protected override void OnItemsControlChanged(ItemsControl? oldValue)
    {
        base.OnItemsControlChanged(oldValue);

        // Unsubscribing stops the old host's TabOnceActiveElement changes from releasing this
        // panel's focused container.
        if (oldValue is not null)
            oldValue.PropertyChanged -= OnItemsControlPropertyChanged;

        if (ItemsControl is { } itemsControl)
            itemsControl.PropertyChanged += OnItemsControlPropertyChanged;

        // 换宿主后旧的登记全部作废
        _realized.Clear();
        _realizedRange = (-1, -1);
        _focusedElement = null;
        _focusedIndex = -1;
        _scrollToElement = null;
        _scrollToIndex = -1;
    }

    protected override IInputElement? GetControl(NavigationDirection direction, IInputElement? from, bool wrap)
    {
        int count = Items.Count;
        if (count is 0)
            return null;

        // A from element that is not one of this panel's containers gives -1, and then only First
        // and Last can still navigate.
        int index = from is Control fromElement ? IndexFromContainer(fromElement) : -1;
        if (index < 0 && direction is not (NavigationDirection.First or NavigationDirection.Last))
            return null;

        // 列表模式只有一列，左右方向不移动
        if (IsList && direction is NavigationDirection.Left or NavigationDirection.Right)
            return from;

        // The page step is the number of whole rows in the viewport; for example, a 300-high
        // viewport with 28-high rows gives 10. Before the viewport is known the step is 1.
        int step = _viewport.Height > 0 ? (int)Math.Floor(_viewport.Height / TileHeight) : 1;
        int target = TileGridMath.Navigate(index, direction, _columns, count, step, wrap);
        if (target < 0)
            return null;

        if (target == index)
            return from;

        // A target outside the realized range is realized through ScrollIntoView, which returns
        // null if the layout pass does not keep it.
        return ScrollIntoView(target);
    }

    /// <summary>
    /// Sorted by index because the dictionary has no order; the focused and scroll-to containers
    /// held outside the range are not listed.
    /// </summary>
    protected override IEnumerable<Control> GetRealizedContainers()
        => _realized.OrderBy(pair => pair.Key).Select(pair => pair.Value);

    protected override Control? ContainerFromIndex(int index)
    {
        if (index < 0 || index >= Items.Count)
            return null;

        // The special containers are checked first because they are not stored in _realized.
        if (index == _scrollToIndex)
            return _scrollToElement;

        if (index == _focusedIndex)
            return _focusedElement;

        if (_realized.TryGetValue(index, out var container))
            return container;

        // 项即自身容器时，只认已由本面板挂载过的
        if (Items[index] is not Control self || self.GetValue(RecycleKeyProperty) != ItemIsOwnContainer)
            return null;

        return self;
    }

    protected override int IndexFromContainer(Control container)
    {
        if (container == _scrollToElement)
            return _scrollToIndex;

        if (container == _focusedElement)
            return _focusedIndex;

        // A linear search by reference; a container this panel has not registered gives -1.
        foreach (var (index, element) in _realized)
            if (ReferenceEquals(element, container))
                return index;
        return -1;
    }

    protected override Control? ScrollIntoView(int index)
    {
        var items = Items;

        // Returns null during layout, for an out-of-range index and while the panel is hidden.
        if (_isInLayout || index < 0 || index >= items.Count || !IsEffectivelyVisible)
            return null;

        if (_realized.TryGetValue(index, out var element))
        {
            element.BringIntoView();
            return element;
        }

        // 目标格超出当前布局范围时先完成一次布局
        if (!new Rect(Bounds.Size).Contains(TileRect(index)))
            UpdateLayout();

        // The container is measured, arranged at its cell and held as the scroll-to target, so
        // BringIntoView has a positioned element to work with.
        var container = GetOrCreateElement(items, index);
        container.Measure(new Size(_tileWidth, TileHeight));
        container.Arrange(TileRect(index));

        _scrollToElement = container;
        _scrollToIndex = index;
        container.BringIntoView();
        // This pass realizes the range around the new viewport. If the index falls inside it,
        // GetOrCreateElement takes this container through TakeSpecial and clears _scrollToElement.
        UpdateLayout();

        // 布局后仍未被可见区接管：归还容器
        if (ReferenceEquals(_scrollToElement, container))
        {
            _scrollToElement = null;
            _scrollToIndex = -1;
            RecycleElement(container, index);
            return null;
        }

        return container;
    }

    private Size MeasureGrid(Size availableSize, bool isList)
    {
        var items = Items;

        // 宽度不受限时回落到可见区宽度
        double viewportWidth = double.IsFinite(availableSize.Width) ? availableSize.Width
            : _viewport.Width > 0 ? _viewport.Width
            : 0d;

        // In list mode a tile spans the whole viewport width in one column. Otherwise the tile
        // width is ItemWidth, and TileGridMath derives the column count from the viewport width.
        _tileWidth = isList ? viewportWidth : ItemWidth;
        _columns = isList ? 1 : TileGridMath.Columns(viewportWidth, ItemWidth);

        var tileSize = new Size(_tileWidth, TileHeight);

        _isInLayout = true;
        try
        {
            // A negative first makes the realize loop below do nothing, so this pass only removes
            // containers.
            var (first, last) = VisibleRange(items.Count);

            // 出区容器回收
            foreach (var index in _realized.Keys.Where(index => index < first || index > last).ToList())
            {
                // The entry is removed before recycling because RecycleElement may keep the
                // element as the focused container, which must not also stay in _realized.
                var element = _realized[index];
                _realized.Remove(index);
                RecycleElement(element, index);
            }

            for (int index = first; index >= 0 && index <= last; index++)
            {
                if (!_realized.TryGetValue(index, out var container))
                {
                    container = GetOrCreateElement(items, index);
                    _realized[index] = container;
                }

                container.Measure(tileSize);
            }

            _realizedRange = (first, last);

            // The special containers get the same tile size so arrange can place them while they
            // are outside the range.
            _focusedElement?.Measure(tileSize);
            _scrollToElement?.Measure(tileSize);
        }
        finally
        {
            _isInLayout = false;
        }

        // The desired height covers every row, and in grid mode the width grows to columns times
        // tile width when that exceeds the viewport.
        int rows = TileGridMath.Rows(items.Count, _columns);
        return new Size(
            isList ? viewportWidth : Math.Max(viewportWidth, _columns * _tileWidth),
            rows * TileHeight);
    }

    private Rect TileRect(int index)
    {
        // Guards against division by zero before the first measure. For example, index 7 with 3
        // columns and 100×28 tiles lands at (100, 56).
        int columns = Math.Max(1, _columns);
        return new Rect((index % columns) * _tileWidth, (index / columns) * TileHeight, _tileWidth, TileHeight);
    }

    // 可见区上下各多留一行
    private (int First, int Last) VisibleRange(int count)
    {
        double from, to;
        if (_viewport.Height > 0)
        {
            // For example, a viewport spanning 100 to 400 with 28-high rows requests 72 to 428.
            from = _viewport.Top - TileHeight;
            to = _viewport.Bottom + TileHeight;
        }
        else
        {
            // 可见区尚不可知：先按固定高度物化
            from = 0d;
            // With no viewport yet, the rows covering the first InitialRealizeHeight units are
            // realized.
            to = InitialRealizeHeight;
        }

        return TileGridMath.IndexRange(from, to, TileHeight, _columns, count);
    }

    private void OnEffectiveViewportChanged(object? sender, EffectiveViewportChangedEventArgs e)
    {
        // Clipping to the panel's own bounds keeps viewport area beyond the panel from widening
        // the range.
        _viewport = e.EffectiveViewport.Intersect(new Rect(Bounds.Size));

        var (first, last) = VisibleRange(Items.Count);
        // Scrolling that stays within the same rows triggers no measure.
        if (first != _realizedRange.First || last != _realizedRange.Last)
            InvalidateMeasure();
	}

	private void OnItemsControlPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
	{
		// When focus leaves the out-of-range focused container, the container is released. The
		// active element has moved away from it, so RecycleElement pools or drops it instead of
		// keeping it again.
		if (_focusedElement is not null && e.Property == KeyboardNavigation.TabOnceActiveElementProperty &&
			 e.GetOldValue<IInputElement?>() == _focusedElement)
		{
			var element = _focusedElement;
			int index = _focusedIndex;
			_focusedElement = null;
			_focusedIndex = -1;
			RecycleElement(element, index);
		}
	}

	private void Remap(Func<int, int> map)
	{
		// Snapshot the entries first so keys can be rebuilt without colliding with entries not yet
		// moved, such as 5 becoming 7 while 7 is still waiting to move.
		var realized = _realized.ToList();
		_realized.Clear();
		// Resetting the range makes the next viewport check see a change and remeasure.
		_realizedRange = (-1, -1);

		foreach (var (index, element) in realized)
		{
			int mapped = map(index);
			if (mapped < 0)
			{
				Discard(element);
				continue;
			}

			_realized[mapped] = element;
			// Moved containers are reported to the generator with their old and new index.
			if (mapped != index)
				ItemContainerGenerator?.ItemContainerIndexChanged(element, index, mapped);
		}

		RemapSpecial(ref _focusedElement, ref _focusedIndex, map);
		RemapSpecial(ref _scrollToElement, ref _scrollToIndex, map);
	}

	private void RemapSpecial(ref Control? element, ref int index, Func<int, int> map)
	{
		if (element is null)
			return;

		// The special slot uses the same mapping; a discarded slot is cleared so it is no longer
		// arranged or returned.
		int mapped = map(index);
		if (mapped < 0)
		{
			Discard(element);
			element = null;
			index = -1;
			return;
		}

		if (mapped != index)
		{
			ItemContainerGenerator?.ItemContainerIndexChanged(element, index, mapped);
			index = mapped;
		}
	}

	private Control GetOrCreateElement(IReadOnlyList<object?> items, int index)
	{
		// 区间外单独登记的容器若正是该项，直接收回
		var recycled = TakeSpecial(index, ref _focusedIndex, ref _focusedElement)
			?? TakeSpecial(index, ref _scrollToIndex, ref _scrollToElement);
		// Taking a special container clears its slot, so the same container is not held both there
		// and in _realized.
		if (recycled is not null)
			return recycled;

		// Containers cannot be created without a host; measure and ScrollIntoView are the only
		// callers.
		var generator = ItemContainerGenerator ?? throw new InvalidOperationException("The panel is not attached to an ItemsControl.");

		var item = items[index];
		// A false result means the item is used as its own container, and the cast below depends
		// on that.
		if (!generator.NeedsContainer(item, index, out var recycleKey))
		{
			// 项自身即容器
			var self = (Control)item;
			// Only the first realization prepares and adds the item; later ones just show it
			// again, because hiding leaves it as a child.
			if (!self.IsSet(RecycleKeyProperty))
			{
				generator.PrepareItemContainer(self, self, index);
				AddInternalChild(self);
				self.SetValue(RecycleKeyProperty, ItemIsOwnContainer);
				generator.ItemContainerPrepared(self, item, index);
			}

			self.SetCurrentValue(Visual.IsVisibleProperty, true);
			return self;
		}

		// A pooled container with the same key is shown, prepared for the new item and added
		// again, because Discard removed it as a child.
		if (recycleKey is not null && _recyclePool.TryGetValue(recycleKey, out var pool) && pool.TryPop(out var pooled))
		{
			pooled.SetCurrentValue(Visual.IsVisibleProperty, true);
			generator.PrepareItemContainer(pooled, item, index);
			AddInternalChild(pooled);
			generator.ItemContainerPrepared(pooled, item, index);
			return pooled;
		}

		var orientation = generator.CreateContainer(item, index, recycleKey);
		// The key is stored on the new container so Discard knows which pool it belongs to; a null
		// key means it is never pooled.
		orientation.SetValue(RecycleKeyProperty, recycleKey);
		generator.PrepareItemContainer(orientation, item, index);
		AddInternalChild(orientation);
		generator.ItemContainerPrepared(orientation, item, index);
		return orientation;
	}

	private static Control? TakeSpecial(int index, ref int specialIndex, ref Control? specialElement)
	{
		// Matches only when the slot holds a container registered for exactly this index.
		if (specialIndex != index || specialElement is null)
			return null;

		var element = specialElement;
		specialElement = null;
		specialIndex = -1;
		return element;
	}

	private void RecycleElement(Control element, int index)
	{
		// 项自身即容器：只隐藏，不移出
		if (element.GetValue(RecycleKeyProperty) == ItemIsOwnContainer)
		{
			// A hidden own-container item stays a child, so realizing it again needs no
			// preparation.
			element.SetCurrentValue(Visual.IsVisibleProperty, false);
			return;
		}

		// 持有键盘焦点的容器留作区间外的聚焦项，替换掉之前登记的那个
		if (ItemsControl is { } itemsControl && KeyboardNavigation.GetTabOnceActiveElement(itemsControl) == element)
		{
			// Only one out-of-range focused container is kept, so an earlier one is discarded when
			// a new focus holder leaves the range.
			if (_focusedElement is { } previous && previous != element)
				Discard(previous);

			_focusedElement = element;
			_focusedIndex = index;
			return;
		}

		Discard(element);
	}

	private void Discard(Control element)
	{
		// With no host, nothing is cleared, pooled or removed.
		if (ItemsControl is null)
			return;

		var recycleKey = element.GetValue(RecycleKeyProperty);

		if (recycleKey == ItemIsOwnContainer)
		{
			// The key goes with the child, so a later realization prepares and adds the item again.
			element.ClearValue(RecycleKeyProperty);
			RemoveInternalChild(element);
			return;
		}

		// The generator's preparation is cleared whether the container is then pooled or only
		// removed.
		ItemContainerGenerator?.ClearItemContainer(element);

		// 有回收键的容器入池复用
		if (recycleKey is not null)
		{
			if (!_recyclePool.TryGetValue(recycleKey, out var pool))
			{
				pool = [];
				_recyclePool.Add(recycleKey, pool);
			}

			// A pooled container is hidden and removed as a child; GetOrCreateElement shows it and
			// adds it again.
			pool.Push(element);
			element.SetCurrentValue(Visual.IsVisibleProperty, false);
		}

		RemoveInternalChild(element);
	}
}
