/*
 * Builds Avalonia.Data.Core.IPropertyInfo descriptors that let a binding read, and for some
 * properties write, members of ResourceMonitorWindowViewModel, GpuCardRow, KeyValueRow and CoreRow
 * through direct casts and property calls. Each PropertyInfoAccessor method follows one pattern:
 * return its static field if already set, otherwise construct a ClrPropertyInfo from a name, a
 * getter, an optional setter and a declared type, store it in that field, and return it. The
 * fields are the only shared state, one per descriptor, so repeat calls hand back the same
 * instance. A null setter makes the descriptor read-only. GetIsSelected has the getter shape these
 * descriptors take.
 */
#pragma warning disable 1591
#pragma warning disable 168
namespace CompiledAvaloniaXaml
{
    internal partial class XamlIlHelpers
    {
        /// <summary>
        /// Descriptor for the window view model's NavMemorySub string. It is read and written, so a
        /// two-way binding can push text back into the view model through the setter lambda.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorNavMemorySub()
        {
            // Lazy cache: the first call builds the descriptor and every later call returns that
            // same object. Nothing in this class clears the field again, so the instance lives for
            // the rest of the process.
            if (_PropertyInfoAccessorNavMemorySub != null)
                return _PropertyInfoAccessorNavMemorySub;
            // ClrPropertyInfo arguments in order: the property name the descriptor reports, a
            // getter taking the untyped target, a setter taking target and value (or null), and
            // the declared property type. A target of any other type makes the cast inside the
            // getter throw InvalidCastException.
            _PropertyInfoAccessorNavMemorySub = new Avalonia.Data.Core.ClrPropertyInfo(
                "NavMemorySub",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).NavMemorySub; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).NavMemorySub = (string)value; },
                typeof(string)
            );
            // Returns the freshly stored instance, so the first caller and all later callers share
            // one descriptor.
            return _PropertyInfoAccessorNavMemorySub;
        }
        /// <summary>
        /// MemoryTotalBytes is a writable double on the window view model. The setter unboxes with
        /// (double)value, and unboxing needs the exact boxed type: a boxed double 8.0 works, but a
        /// boxed int 8 throws InvalidCastException and a null value throws NullReferenceException.
        /// Callers must therefore supply a real double.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorMemoryTotalBytes()
        {
            if (_PropertyInfoAccessorMemoryTotalBytes != null)
                return _PropertyInfoAccessorMemoryTotalBytes;
            _PropertyInfoAccessorMemoryTotalBytes = new Avalonia.Data.Core.ClrPropertyInfo(
                "MemoryTotalBytes",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).MemoryTotalBytes; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).MemoryTotalBytes = (double)value; },
                typeof(double)
            );
            return _PropertyInfoAccessorMemoryTotalBytes;
        }
        /// <summary>
        /// MemoryHistory is exposed read-only: the null setter means a binding can fetch the
        /// MetricHistory object but cannot replace it. Any change has to happen inside the
        /// MetricHistory instance itself or in view-model code.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorMemoryHistory()
        {
            if (_PropertyInfoAccessorMemoryHistory != null)
                return _PropertyInfoAccessorMemoryHistory;
            _PropertyInfoAccessorMemoryHistory = new Avalonia.Data.Core.ClrPropertyInfo(
                "MemoryHistory",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).MemoryHistory; },
                null,
                typeof(global::VelaShell.ViewModels.MetricHistory)
            );
            return _PropertyInfoAccessorMemoryHistory;
        }
        /// <summary>
        /// IsMemoryPage is a read-only bool. The getter boxes it, so a reader receives object
        /// holding true or false and must unbox it as bool.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorIsMemoryPage()
        {
            if (_PropertyInfoAccessorIsMemoryPage != null)
                return _PropertyInfoAccessorIsMemoryPage;
            _PropertyInfoAccessorIsMemoryPage = new Avalonia.Data.Core.ClrPropertyInfo(
                "IsMemoryPage",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).IsMemoryPage; },
                null,
                typeof(bool)
            );
            return _PropertyInfoAccessorIsMemoryPage;
        }
        /// <summary>
        /// NavGpuSub is a writable string. The (string)value cast accepts null and stores null on
        /// the view model. A non-string value, such as a boxed int, throws InvalidCastException.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorNavGpuSub()
        {
            if (_PropertyInfoAccessorNavGpuSub != null)
                return _PropertyInfoAccessorNavGpuSub;
            _PropertyInfoAccessorNavGpuSub = new Avalonia.Data.Core.ClrPropertyInfo(
                "NavGpuSub",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).NavGpuSub; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).NavGpuSub = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorNavGpuSub;
        }
        /// <summary>
        /// OverviewColumns is a read-only int. The value comes back boxed as int, so a reader that
        /// unboxes it as double, for example, would throw. The declared typeof(int) tells consumers
        /// which type to expect.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorOverviewColumns()
        {
            if (_PropertyInfoAccessorOverviewColumns != null)
                return _PropertyInfoAccessorOverviewColumns;
            _PropertyInfoAccessorOverviewColumns = new Avalonia.Data.Core.ClrPropertyInfo(
                "OverviewColumns",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).OverviewColumns; },
                null,
                typeof(int)
            );
            return _PropertyInfoAccessorOverviewColumns;
        }
        /// <summary>
        /// CpuText is a writable string on the window view model, built the same way as
        /// NavMemorySub: the getter casts the target and the setter casts the value to string.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorCpuText()
        {
            if (_PropertyInfoAccessorCpuText != null)
                return _PropertyInfoAccessorCpuText;
            _PropertyInfoAccessorCpuText = new Avalonia.Data.Core.ClrPropertyInfo(
                "CpuText",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CpuText; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CpuText = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorCpuText;
        }
        /// <summary>
        /// CpuBreakdownText is a writable string. It has its own cache field, separate from
        /// CpuText, so each of the two property names maps to exactly one descriptor.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorCpuBreakdownText()
        {
            if (_PropertyInfoAccessorCpuBreakdownText != null)
                return _PropertyInfoAccessorCpuBreakdownText;
            _PropertyInfoAccessorCpuBreakdownText = new Avalonia.Data.Core.ClrPropertyInfo(
                "CpuBreakdownText",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CpuBreakdownText; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CpuBreakdownText = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorCpuBreakdownText;
        }
        /// <summary>
        /// HistoryWindowText is a writable string on the window view model. A null value passes the
        /// string cast and is assigned as is.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorHistoryWindowText()
        {
            if (_PropertyInfoAccessorHistoryWindowText != null)
                return _PropertyInfoAccessorHistoryWindowText;
            _PropertyInfoAccessorHistoryWindowText = new Avalonia.Data.Core.ClrPropertyInfo(
                "HistoryWindowText",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).HistoryWindowText; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).HistoryWindowText = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorHistoryWindowText;
        }
        /// <summary>
        /// This descriptor reads and writes Label on GpuCardRow, not on the window view model. The
        /// target handed to the getter or setter must be a GpuCardRow, for example an item in the
        /// Gpus collection; passing the window view model throws InvalidCastException.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorLabel()
        {
            if (_PropertyInfoAccessorLabel != null)
                return _PropertyInfoAccessorLabel;
            _PropertyInfoAccessorLabel = new Avalonia.Data.Core.ClrPropertyInfo(
                "Label",
                (object target) => { return ((global::VelaShell.ViewModels.GpuCardRow)target).Label; },
                (object target, object value) => { ((global::VelaShell.ViewModels.GpuCardRow)target).Label = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorLabel;
        }
        /// <summary>
        /// UtilText is a writable string on GpuCardRow, so its target is a row object rather than
        /// the window view model.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorUtilText()
        {
            if (_PropertyInfoAccessorUtilText != null)
                return _PropertyInfoAccessorUtilText;
            _PropertyInfoAccessorUtilText = new Avalonia.Data.Core.ClrPropertyInfo(
                "UtilText",
                (object target) => { return ((global::VelaShell.ViewModels.GpuCardRow)target).UtilText; },
                (object target, object value) => { ((global::VelaShell.ViewModels.GpuCardRow)target).UtilText = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorUtilText;
        }
        /// <summary>
        /// MemBandwidthHistory is a read-only MetricHistory on GpuCardRow. The setter is null, so
        /// only the history object reference can be read through this descriptor.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorMemBandwidthHistory()
        {
            if (_PropertyInfoAccessorMemBandwidthHistory != null)
                return _PropertyInfoAccessorMemBandwidthHistory;
            _PropertyInfoAccessorMemBandwidthHistory = new Avalonia.Data.Core.ClrPropertyInfo(
                "MemBandwidthHistory",
                (object target) => { return ((global::VelaShell.ViewModels.GpuCardRow)target).MemBandwidthHistory; },
                null,
                typeof(global::VelaShell.ViewModels.MetricHistory)
            );
            return _PropertyInfoAccessorMemBandwidthHistory;
        }
        /// <summary>
        /// MemoryTitle is a writable string on GpuCardRow. It is distinct from the window view
        /// model's MemoryText and uses its own field.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorMemoryTitle()
        {
            if (_PropertyInfoAccessorMemoryTitle != null)
                return _PropertyInfoAccessorMemoryTitle;
            _PropertyInfoAccessorMemoryTitle = new Avalonia.Data.Core.ClrPropertyInfo(
                "MemoryTitle",
                (object target) => { return ((global::VelaShell.ViewModels.GpuCardRow)target).MemoryTitle; },
                (object target, object value) => { ((global::VelaShell.ViewModels.GpuCardRow)target).MemoryTitle = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorMemoryTitle;
        }
        /// <summary>
        /// MemPercentText is a writable string on GpuCardRow. The cast accepts null and any string;
        /// nothing here checks the content.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorMemPercentText()
        {
            if (_PropertyInfoAccessorMemPercentText != null)
                return _PropertyInfoAccessorMemPercentText;
            _PropertyInfoAccessorMemPercentText = new Avalonia.Data.Core.ClrPropertyInfo(
                "MemPercentText",
                (object target) => { return ((global::VelaShell.ViewModels.GpuCardRow)target).MemPercentText; },
                (object target, object value) => { ((global::VelaShell.ViewModels.GpuCardRow)target).MemPercentText = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorMemPercentText;
        }
        /// <summary>
        /// MemText belongs to GpuCardRow, while MemoryText further down belongs to the window view
        /// model. The two descriptors have different names, fields and owning types, so a binding
        /// must use the one that matches its data context.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorMemText()
        {
            if (_PropertyInfoAccessorMemText != null)
                return _PropertyInfoAccessorMemText;
            _PropertyInfoAccessorMemText = new Avalonia.Data.Core.ClrPropertyInfo(
                "MemText",
                (object target) => { return ((global::VelaShell.ViewModels.GpuCardRow)target).MemText; },
                (object target, object value) => { ((global::VelaShell.ViewModels.GpuCardRow)target).MemText = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorMemText;
        }
        /// <summary>
        /// MemTotalBytes is a writable double on GpuCardRow, parallel to the window view model's
        /// MemoryTotalBytes. The same unboxing rule applies: only a boxed double is accepted by the
        /// setter.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorMemTotalBytes()
        {
            if (_PropertyInfoAccessorMemTotalBytes != null)
                return _PropertyInfoAccessorMemTotalBytes;
            _PropertyInfoAccessorMemTotalBytes = new Avalonia.Data.Core.ClrPropertyInfo(
                "MemTotalBytes",
                (object target) => { return ((global::VelaShell.ViewModels.GpuCardRow)target).MemTotalBytes; },
                (object target, object value) => { ((global::VelaShell.ViewModels.GpuCardRow)target).MemTotalBytes = (double)value; },
                typeof(double)
            );
            return _PropertyInfoAccessorMemTotalBytes;
        }
        /// <summary>
        /// MemHistory is a read-only MetricHistory on GpuCardRow, distinct from the window view
        /// model's MemoryHistory, which is cached in its own field.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorMemHistory()
        {
            if (_PropertyInfoAccessorMemHistory != null)
                return _PropertyInfoAccessorMemHistory;
            _PropertyInfoAccessorMemHistory = new Avalonia.Data.Core.ClrPropertyInfo(
                "MemHistory",
                (object target) => { return ((global::VelaShell.ViewModels.GpuCardRow)target).MemHistory; },
                null,
                typeof(global::VelaShell.ViewModels.MetricHistory)
            );
            return _PropertyInfoAccessorMemHistory;
        }
        /// <summary>
        /// MemoryText is a writable string on ResourceMonitorWindowViewModel, not GpuCardRow. Its
        /// target must be the window view model.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorMemoryText()
        {
            if (_PropertyInfoAccessorMemoryText != null)
                return _PropertyInfoAccessorMemoryText;
            _PropertyInfoAccessorMemoryText = new Avalonia.Data.Core.ClrPropertyInfo(
                "MemoryText",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).MemoryText; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).MemoryText = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorMemoryText;
        }
        /// <summary>
        /// SwapText is a writable string on the window view model.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorSwapText()
        {
            if (_PropertyInfoAccessorSwapText != null)
                return _PropertyInfoAccessorSwapText;
            _PropertyInfoAccessorSwapText = new Avalonia.Data.Core.ClrPropertyInfo(
                "SwapText",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).SwapText; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).SwapText = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorSwapText;
        }
        /// <summary>
        /// CacheHistory is a read-only MetricHistory on the window view model, exposed like
        /// MemoryHistory with a null setter.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorCacheHistory()
        {
            if (_PropertyInfoAccessorCacheHistory != null)
                return _PropertyInfoAccessorCacheHistory;
            _PropertyInfoAccessorCacheHistory = new Avalonia.Data.Core.ClrPropertyInfo(
                "CacheHistory",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CacheHistory; },
                null,
                typeof(global::VelaShell.ViewModels.MetricHistory)
            );
            return _PropertyInfoAccessorCacheHistory;
        }
        /// <summary>
        /// NavDiskSub is a writable string, one of the Nav…Sub group along with NavMemorySub,
        /// NavGpuSub and NavNetworkSub, each with its own descriptor and field.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorNavDiskSub()
        {
            if (_PropertyInfoAccessorNavDiskSub != null)
                return _PropertyInfoAccessorNavDiskSub;
            _PropertyInfoAccessorNavDiskSub = new Avalonia.Data.Core.ClrPropertyInfo(
                "NavDiskSub",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).NavDiskSub; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).NavDiskSub = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorNavDiskSub;
        }
        /// <summary>
        /// IsDiskPage is a read-only bool. Together with IsMemoryPage and IsNetworkPage it forms a
        /// set of separate read-only flags, each with its own descriptor.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorIsDiskPage()
        {
            if (_PropertyInfoAccessorIsDiskPage != null)
                return _PropertyInfoAccessorIsDiskPage;
            _PropertyInfoAccessorIsDiskPage = new Avalonia.Data.Core.ClrPropertyInfo(
                "IsDiskPage",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).IsDiskPage; },
                null,
                typeof(bool)
            );
            return _PropertyInfoAccessorIsDiskPage;
        }
        /// <summary>
        /// DiskReadHistory is a read-only MetricHistory on the window view model; the null setter
        /// stops bindings from replacing it.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorDiskReadHistory()
        {
            if (_PropertyInfoAccessorDiskReadHistory != null)
                return _PropertyInfoAccessorDiskReadHistory;
            _PropertyInfoAccessorDiskReadHistory = new Avalonia.Data.Core.ClrPropertyInfo(
                "DiskReadHistory",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).DiskReadHistory; },
                null,
                typeof(global::VelaShell.ViewModels.MetricHistory)
            );
            return _PropertyInfoAccessorDiskReadHistory;
        }
        /// <summary>
        /// DiskThroughputText is a writable string on the window view model.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorDiskThroughputText()
        {
            if (_PropertyInfoAccessorDiskThroughputText != null)
                return _PropertyInfoAccessorDiskThroughputText;
            _PropertyInfoAccessorDiskThroughputText = new Avalonia.Data.Core.ClrPropertyInfo(
                "DiskThroughputText",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).DiskThroughputText; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).DiskThroughputText = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorDiskThroughputText;
        }
        /// <summary>
        /// DiskWriteHistory is a read-only MetricHistory, a separate object from DiskReadHistory
        /// with its own descriptor.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorDiskWriteHistory()
        {
            if (_PropertyInfoAccessorDiskWriteHistory != null)
                return _PropertyInfoAccessorDiskWriteHistory;
            _PropertyInfoAccessorDiskWriteHistory = new Avalonia.Data.Core.ClrPropertyInfo(
                "DiskWriteHistory",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).DiskWriteHistory; },
                null,
                typeof(global::VelaShell.ViewModels.MetricHistory)
            );
            return _PropertyInfoAccessorDiskWriteHistory;
        }
        /// <summary>
        /// NavNetworkSub is a writable string on the window view model, built like the other
        /// Nav…Sub descriptors.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorNavNetworkSub()
        {
            if (_PropertyInfoAccessorNavNetworkSub != null)
                return _PropertyInfoAccessorNavNetworkSub;
            _PropertyInfoAccessorNavNetworkSub = new Avalonia.Data.Core.ClrPropertyInfo(
                "NavNetworkSub",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).NavNetworkSub; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).NavNetworkSub = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorNavNetworkSub;
        }
        /// <summary>
        /// IsNetworkPage is a read-only bool; its getter returns the boxed flag and writes are not
        /// possible through this descriptor.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorIsNetworkPage()
        {
            if (_PropertyInfoAccessorIsNetworkPage != null)
                return _PropertyInfoAccessorIsNetworkPage;
            _PropertyInfoAccessorIsNetworkPage = new Avalonia.Data.Core.ClrPropertyInfo(
                "IsNetworkPage",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).IsNetworkPage; },
                null,
                typeof(bool)
            );
            return _PropertyInfoAccessorIsNetworkPage;
        }
        /// <summary>
        /// NetRxHistory is a read-only MetricHistory on the window view model.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorNetRxHistory()
        {
            if (_PropertyInfoAccessorNetRxHistory != null)
                return _PropertyInfoAccessorNetRxHistory;
            _PropertyInfoAccessorNetRxHistory = new Avalonia.Data.Core.ClrPropertyInfo(
                "NetRxHistory",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).NetRxHistory; },
                null,
                typeof(global::VelaShell.ViewModels.MetricHistory)
            );
            return _PropertyInfoAccessorNetRxHistory;
        }
        /// <summary>
        /// NetThroughputText is a writable string on the window view model.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorNetThroughputText()
        {
            if (_PropertyInfoAccessorNetThroughputText != null)
                return _PropertyInfoAccessorNetThroughputText;
            _PropertyInfoAccessorNetThroughputText = new Avalonia.Data.Core.ClrPropertyInfo(
                "NetThroughputText",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).NetThroughputText; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).NetThroughputText = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorNetThroughputText;
        }
        /// <summary>
        /// NetTxHistory is a read-only MetricHistory, kept separate from NetRxHistory.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorNetTxHistory()
        {
            if (_PropertyInfoAccessorNetTxHistory != null)
                return _PropertyInfoAccessorNetTxHistory;
            _PropertyInfoAccessorNetTxHistory = new Avalonia.Data.Core.ClrPropertyInfo(
                "NetTxHistory",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).NetTxHistory; },
                null,
                typeof(global::VelaShell.ViewModels.MetricHistory)
            );
            return _PropertyInfoAccessorNetTxHistory;
        }
        /// <summary>
        /// CpuUserHistory is a read-only MetricHistory on the window view model.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorCpuUserHistory()
        {
            if (_PropertyInfoAccessorCpuUserHistory != null)
                return _PropertyInfoAccessorCpuUserHistory;
            _PropertyInfoAccessorCpuUserHistory = new Avalonia.Data.Core.ClrPropertyInfo(
                "CpuUserHistory",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CpuUserHistory; },
                null,
                typeof(global::VelaShell.ViewModels.MetricHistory)
            );
            return _PropertyInfoAccessorCpuUserHistory;
        }
        /// <summary>
        /// CpuSystemHistory is a read-only MetricHistory, paired with CpuUserHistory but cached in
        /// its own field.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorCpuSystemHistory()
        {
            if (_PropertyInfoAccessorCpuSystemHistory != null)
                return _PropertyInfoAccessorCpuSystemHistory;
            _PropertyInfoAccessorCpuSystemHistory = new Avalonia.Data.Core.ClrPropertyInfo(
                "CpuSystemHistory",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CpuSystemHistory; },
                null,
                typeof(global::VelaShell.ViewModels.MetricHistory)
            );
            return _PropertyInfoAccessorCpuSystemHistory;
        }
        /// <summary>
        /// CpuModelText is a writable string on the window view model.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorCpuModelText()
        {
            if (_PropertyInfoAccessorCpuModelText != null)
                return _PropertyInfoAccessorCpuModelText;
            _PropertyInfoAccessorCpuModelText = new Avalonia.Data.Core.ClrPropertyInfo(
                "CpuModelText",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CpuModelText; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CpuModelText = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorCpuModelText;
        }
        /// <summary>
        /// HasCpuModel is a writable bool, unlike the read-only Is… flags. The setter unboxes with
        /// (bool)value, so a null value throws NullReferenceException and a boxed non-bool throws
        /// InvalidCastException.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorHasCpuModel()
        {
            if (_PropertyInfoAccessorHasCpuModel != null)
                return _PropertyInfoAccessorHasCpuModel;
            _PropertyInfoAccessorHasCpuModel = new Avalonia.Data.Core.ClrPropertyInfo(
                "HasCpuModel",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).HasCpuModel; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).HasCpuModel = (bool)value; },
                typeof(bool)
            );
            return _PropertyInfoAccessorHasCpuModel;
        }
        /// <summary>
        /// CpuDetails is a writable IReadOnlyList&lt;KeyValueRow&gt;. The setter cast works on any
        /// object implementing that interface: a List&lt;KeyValueRow&gt; or a KeyValueRow[] both
        /// pass, and null is stored as null.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorCpuDetails()
        {
            if (_PropertyInfoAccessorCpuDetails != null)
                return _PropertyInfoAccessorCpuDetails;
            _PropertyInfoAccessorCpuDetails = new Avalonia.Data.Core.ClrPropertyInfo(
                "CpuDetails",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CpuDetails; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CpuDetails = (System.Collections.Generic.IReadOnlyList<global::VelaShell.ViewModels.KeyValueRow>)value; },
                typeof(System.Collections.Generic.IReadOnlyList<global::VelaShell.ViewModels.KeyValueRow>)
            );
            return _PropertyInfoAccessorCpuDetails;
        }
        /// <summary>
        /// Key is a writable string on KeyValueRow, so its target is an element of a list such as
        /// CpuDetails, not the window view model.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorKey()
        {
            if (_PropertyInfoAccessorKey != null)
                return _PropertyInfoAccessorKey;
            _PropertyInfoAccessorKey = new Avalonia.Data.Core.ClrPropertyInfo(
                "Key",
                (object target) => { return ((global::VelaShell.ViewModels.KeyValueRow)target).Key; },
                (object target, object value) => { ((global::VelaShell.ViewModels.KeyValueRow)target).Key = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorKey;
        }
        /// <summary>
        /// Value is a writable string on KeyValueRow. The lambda parameter named value is the
        /// incoming object, and the property it assigns is the row's Value.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorValue()
        {
            if (_PropertyInfoAccessorValue != null)
                return _PropertyInfoAccessorValue;
            _PropertyInfoAccessorValue = new Avalonia.Data.Core.ClrPropertyInfo(
                "Value",
                (object target) => { return ((global::VelaShell.ViewModels.KeyValueRow)target).Value; },
                (object target, object value) => { ((global::VelaShell.ViewModels.KeyValueRow)target).Value = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorValue;
        }
        /// <summary>
        /// CoreSubtitle is a writable string on the window view model.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorCoreSubtitle()
        {
            if (_PropertyInfoAccessorCoreSubtitle != null)
                return _PropertyInfoAccessorCoreSubtitle;
            _PropertyInfoAccessorCoreSubtitle = new Avalonia.Data.Core.ClrPropertyInfo(
                "CoreSubtitle",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CoreSubtitle; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CoreSubtitle = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorCoreSubtitle;
        }
        /// <summary>
        /// IsSortByIndex is a read-only bool, exposed for reading only like the other Is… flags.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorIsSortByIndex()
        {
            if (_PropertyInfoAccessorIsSortByIndex != null)
                return _PropertyInfoAccessorIsSortByIndex;
            _PropertyInfoAccessorIsSortByIndex = new Avalonia.Data.Core.ClrPropertyInfo(
                "IsSortByIndex",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).IsSortByIndex; },
                null,
                typeof(bool)
            );
            return _PropertyInfoAccessorIsSortByIndex;
        }
        /// <summary>
        /// SetCoreSortCommand is read-only and typed ReactiveCommand&lt;string, RxVoid&gt;. A
        /// binding reads the command object and runs it with a string parameter; the null setter
        /// means the command instance itself cannot be replaced through the descriptor.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorSetCoreSortCommand()
        {
            if (_PropertyInfoAccessorSetCoreSortCommand != null)
                return _PropertyInfoAccessorSetCoreSortCommand;
            _PropertyInfoAccessorSetCoreSortCommand = new Avalonia.Data.Core.ClrPropertyInfo(
                "SetCoreSortCommand",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).SetCoreSortCommand; },
                null,
                typeof(ReactiveUI.ReactiveCommand<string, ReactiveUI.Primitives.RxVoid>)
            );
            return _PropertyInfoAccessorSetCoreSortCommand;
        }
        /// <summary>
        /// IsSortByLoad is a read-only bool, with a separate descriptor from IsSortByIndex.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorIsSortByLoad()
        {
            if (_PropertyInfoAccessorIsSortByLoad != null)
                return _PropertyInfoAccessorIsSortByLoad;
            _PropertyInfoAccessorIsSortByLoad = new Avalonia.Data.Core.ClrPropertyInfo(
                "IsSortByLoad",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).IsSortByLoad; },
                null,
                typeof(bool)
            );
            return _PropertyInfoAccessorIsSortByLoad;
        }
        /// <summary>
        /// IsHeatView is a read-only bool, one of the view flags alongside IsSparkView and
        /// IsListView.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorIsHeatView()
        {
            if (_PropertyInfoAccessorIsHeatView != null)
                return _PropertyInfoAccessorIsHeatView;
            _PropertyInfoAccessorIsHeatView = new Avalonia.Data.Core.ClrPropertyInfo(
                "IsHeatView",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).IsHeatView; },
                null,
                typeof(bool)
            );
            return _PropertyInfoAccessorIsHeatView;
        }
        /// <summary>
        /// SetCoreViewCommand is a read-only ReactiveCommand&lt;string, RxVoid&gt;, exposed the
        /// same way as SetCoreSortCommand, with its own field.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorSetCoreViewCommand()
        {
            if (_PropertyInfoAccessorSetCoreViewCommand != null)
                return _PropertyInfoAccessorSetCoreViewCommand;
            _PropertyInfoAccessorSetCoreViewCommand = new Avalonia.Data.Core.ClrPropertyInfo(
                "SetCoreViewCommand",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).SetCoreViewCommand; },
                null,
                typeof(ReactiveUI.ReactiveCommand<string, ReactiveUI.Primitives.RxVoid>)
            );
            return _PropertyInfoAccessorSetCoreViewCommand;
        }
        /// <summary>
        /// IsSparkView is a read-only bool on the window view model.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorIsSparkView()
        {
            if (_PropertyInfoAccessorIsSparkView != null)
                return _PropertyInfoAccessorIsSparkView;
            _PropertyInfoAccessorIsSparkView = new Avalonia.Data.Core.ClrPropertyInfo(
                "IsSparkView",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).IsSparkView; },
                null,
                typeof(bool)
            );
            return _PropertyInfoAccessorIsSparkView;
        }
        /// <summary>
        /// IsListView is a read-only bool on the window view model.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorIsListView()
        {
            if (_PropertyInfoAccessorIsListView != null)
                return _PropertyInfoAccessorIsListView;
            _PropertyInfoAccessorIsListView = new Avalonia.Data.Core.ClrPropertyInfo(
                "IsListView",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).IsListView; },
                null,
                typeof(bool)
            );
            return _PropertyInfoAccessorIsListView;
        }
        /// <summary>
        /// CorePercents is a writable IReadOnlyList&lt;double&gt;. The setter cast accepts a
        /// double[] or List&lt;double&gt;, because both implement the interface. An int[] fails
        /// with InvalidCastException, since variance does not convert value types.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorCorePercents()
        {
            if (_PropertyInfoAccessorCorePercents != null)
                return _PropertyInfoAccessorCorePercents;
            _PropertyInfoAccessorCorePercents = new Avalonia.Data.Core.ClrPropertyInfo(
                "CorePercents",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CorePercents; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CorePercents = (System.Collections.Generic.IReadOnlyList<double>)value; },
                typeof(System.Collections.Generic.IReadOnlyList<double>)
            );
            return _PropertyInfoAccessorCorePercents;
        }
        /// <summary>
        /// CoreLabels is a writable IReadOnlyList&lt;string&gt;; a string[] or List&lt;string&gt;
        /// passes the setter cast.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorCoreLabels()
        {
            if (_PropertyInfoAccessorCoreLabels != null)
                return _PropertyInfoAccessorCoreLabels;
            _PropertyInfoAccessorCoreLabels = new Avalonia.Data.Core.ClrPropertyInfo(
                "CoreLabels",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CoreLabels; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CoreLabels = (System.Collections.Generic.IReadOnlyList<string>)value; },
                typeof(System.Collections.Generic.IReadOnlyList<string>)
            );
            return _PropertyInfoAccessorCoreLabels;
        }
        /// <summary>
        /// Height is read through the GetHeight method group rather than an inline lambda, so the
        /// cast and the owning type are decided inside GetHeight. The setter is null, so Height is
        /// read-only and reported as double.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorHeight()
        {
            if (_PropertyInfoAccessorHeight != null)
                return _PropertyInfoAccessorHeight;
            _PropertyInfoAccessorHeight = new Avalonia.Data.Core.ClrPropertyInfo(
                "Height",
                GetHeight,
                null,
                typeof(double)
            );
            return _PropertyInfoAccessorHeight;
        }
        /// <summary>
        /// SelectedCoreIndex is a writable int. The setter's (int)value unboxing accepts only a
        /// boxed int, so a boxed long 3L throws InvalidCastException while a boxed int 3 is stored.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorSelectedCoreIndex()
        {
            if (_PropertyInfoAccessorSelectedCoreIndex != null)
                return _PropertyInfoAccessorSelectedCoreIndex;
            _PropertyInfoAccessorSelectedCoreIndex = new Avalonia.Data.Core.ClrPropertyInfo(
                "SelectedCoreIndex",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).SelectedCoreIndex; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).SelectedCoreIndex = (int)value; },
                typeof(int)
            );
            return _PropertyInfoAccessorSelectedCoreIndex;
        }
        /// <summary>
        /// CoreHistories is a writable list of lists. Because IReadOnlyList&lt;T&gt; is covariant,
        /// the setter cast also accepts a List&lt;List&lt;double&gt;&gt;: each List&lt;double&gt;
        /// implements IReadOnlyList&lt;double&gt;, so the outer list converts to
        /// IReadOnlyList&lt;IReadOnlyList&lt;double&gt;&gt; at runtime.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorCoreHistories()
        {
            if (_PropertyInfoAccessorCoreHistories != null)
                return _PropertyInfoAccessorCoreHistories;
            _PropertyInfoAccessorCoreHistories = new Avalonia.Data.Core.ClrPropertyInfo(
                "CoreHistories",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CoreHistories; },
                (object target, object value) => { ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CoreHistories = (System.Collections.Generic.IReadOnlyList<System.Collections.Generic.IReadOnlyList<double>>)value; },
                typeof(System.Collections.Generic.IReadOnlyList<System.Collections.Generic.IReadOnlyList<double>>)
            );
            return _PropertyInfoAccessorCoreHistories;
        }
        /// <summary>
        /// CoreRows is a read-only ObservableCollection&lt;CoreRow&gt;. The collection instance
        /// cannot be replaced through this descriptor; adding, removing or replacing rows happens
        /// on the collection itself, which raises its own change notifications.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorCoreRows()
        {
            if (_PropertyInfoAccessorCoreRows != null)
                return _PropertyInfoAccessorCoreRows;
            _PropertyInfoAccessorCoreRows = new Avalonia.Data.Core.ClrPropertyInfo(
                "CoreRows",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).CoreRows; },
                null,
                typeof(System.Collections.ObjectModel.ObservableCollection<global::VelaShell.ViewModels.CoreRow>)
            );
            return _PropertyInfoAccessorCoreRows;
        }
        /// <summary>
        /// This descriptor also reports the name "Label", but it targets CoreRow and is read-only,
        /// unlike GpuCardRow's writable Label above. It needs its own field because the two share a
        /// name but differ in owning type and setter.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorCoreRowLabel()
        {
            if (_PropertyInfoAccessorCoreRowLabel != null)
                return _PropertyInfoAccessorCoreRowLabel;
            _PropertyInfoAccessorCoreRowLabel = new Avalonia.Data.Core.ClrPropertyInfo(
                "Label",
                (object target) => { return ((global::VelaShell.ViewModels.CoreRow)target).Label; },
                null,
                typeof(string)
            );
            return _PropertyInfoAccessorCoreRowLabel;
        }
        /// <summary>
        /// Percent is a writable double on CoreRow. Only a boxed double passes the unboxing cast in
        /// the setter.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorPercent()
        {
            if (_PropertyInfoAccessorPercent != null)
                return _PropertyInfoAccessorPercent;
            _PropertyInfoAccessorPercent = new Avalonia.Data.Core.ClrPropertyInfo(
                "Percent",
                (object target) => { return ((global::VelaShell.ViewModels.CoreRow)target).Percent; },
                (object target, object value) => { ((global::VelaShell.ViewModels.CoreRow)target).Percent = (double)value; },
                typeof(double)
            );
            return _PropertyInfoAccessorPercent;
        }
        /// <summary>
        /// PercentText is a writable string on CoreRow, separate from the numeric Percent above.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorPercentText()
        {
            if (_PropertyInfoAccessorPercentText != null)
                return _PropertyInfoAccessorPercentText;
            _PropertyInfoAccessorPercentText = new Avalonia.Data.Core.ClrPropertyInfo(
                "PercentText",
                (object target) => { return ((global::VelaShell.ViewModels.CoreRow)target).PercentText; },
                (object target, object value) => { ((global::VelaShell.ViewModels.CoreRow)target).PercentText = (string)value; },
                typeof(string)
            );
            return _PropertyInfoAccessorPercentText;
        }
        /// <summary>
        /// Gpus is a read-only ObservableCollection&lt;GpuCardRow&gt;. Its elements are the targets
        /// for the GpuCardRow descriptors such as Label, UtilText and MemText.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorGpus()
        {
            if (_PropertyInfoAccessorGpus != null)
                return _PropertyInfoAccessorGpus;
            _PropertyInfoAccessorGpus = new Avalonia.Data.Core.ClrPropertyInfo(
                "Gpus",
                (object target) => { return ((global::VelaShell.ViewModels.ResourceMonitorWindowViewModel)target).Gpus; },
                null,
                typeof(System.Collections.ObjectModel.ObservableCollection<global::VelaShell.ViewModels.GpuCardRow>)
            );
            return _PropertyInfoAccessorGpus;
        }
        /// <summary>
        /// SelectedGpu is read and written through the GetSelectedGpu and SetSelectedGpu method
        /// groups rather than inline lambdas, so the casts and owning type live in those methods.
        /// The declared type is GpuCardRow.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorSelectedGpu()
        {
            if (_PropertyInfoAccessorSelectedGpu != null)
                return _PropertyInfoAccessorSelectedGpu;
            _PropertyInfoAccessorSelectedGpu = new Avalonia.Data.Core.ClrPropertyInfo(
                "SelectedGpu",
                GetSelectedGpu,
                SetSelectedGpu,
                typeof(global::VelaShell.ViewModels.GpuCardRow)
            );
            return _PropertyInfoAccessorSelectedGpu;
        }
        /// <summary>
        /// UtilHistory is a read-only MetricHistory on GpuCardRow.
        /// </summary>
        public static Avalonia.Data.Core.IPropertyInfo PropertyInfoAccessorUtilHistory()
        {
            if (_PropertyInfoAccessorUtilHistory != null)
                return _PropertyInfoAccessorUtilHistory;
            _PropertyInfoAccessorUtilHistory = new Avalonia.Data.Core.ClrPropertyInfo(
                "UtilHistory",
                (object target) => { return ((global::VelaShell.ViewModels.GpuCardRow)target).UtilHistory; },
                null,
                typeof(global::VelaShell.ViewModels.MetricHistory)
            );
            return _PropertyInfoAccessorUtilHistory;
        }
        /// <summary>
        /// Matches the getter shape ClrPropertyInfo takes, object in and object out, the same shape
        /// GetHeight is passed as. It casts the target to GpuCardRow, so any other target throws
        /// InvalidCastException, and returns IsSelected boxed as bool.
        /// </summary>
        private static object GetIsSelected(object target)
        {
            return ((global::VelaShell.ViewModels.GpuCardRow)target).IsSelected;
        }
    }
}
