/*
 * Replaces specific WhenAnyValue calls on VelaShell view models with fixed pipelines that watch
 * named properties. Each method marked with InterceptsLocation passes only the monitored object,
 * plus the selector where there is one, to a private helper that builds the observable. For each
 * watched property, the helper calls ObservationAffinityChecker.FindHigherAffinityPlugin with the
 * object's runtime type and the property name. With no plugin it uses a PropertyObservable that
 * reads the property through a static cast-and-get lambda; otherwise it uses a
 * PluginPropertyObservable that also receives the property's expression body. Multi-property
 * helpers then merge their streams into a PropertyValues, and no state is shared between calls.
 */
#pragma warning disable CA1707 // Underscores are used in the method names here to help distinguish between the different input parameters, so they can not be removed.
#pragma warning disable SA1636 // File header copyright text should not be duplicated

namespace ReactiveUI.Binding.Generated.Interceptors.VelaShell;

internal static partial class __ReactiveUIGeneratedBindings
{

    /// <summary>
    /// Observes ConnectionStatus on a TerminalTabViewModel, choosing between plain property
    /// observation and a plugin-backed observable according to the affinity lookup for that
    /// property name.
    /// </summary>
    private static global::System.IObservable<global::VelaShell.Core.Models.SessionStatus> __WhenAnyValue_00002D7EBA152256(global::VelaShell.ViewModels.TerminalTabViewModel obj)
    {
        // Plugin lookup

        var __plugin = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "ConnectionStatus", 10, false);

        // A null lookup result selects the plain PropertyObservable; any non-null plugin falls
        // through to the PluginPropertyObservable below.
        if (__plugin is null)
        {
            // The getter receives the observed object as its parameter and casts it back to
            // TerminalTabViewModel; because the lambda is static it captures nothing, and the
            // instance reaches it only through obj.
            return new global::ReactiveUI.Binding.Observables.PropertyObservable<global::VelaShell.Core.Models.SessionStatus>(obj, "ConnectionStatus", static __x => ((global::VelaShell.ViewModels.TerminalTabViewModel)__x).ConnectionStatus, true);
        }

        // The expression lambda is built only to hand its Body, the member access
        // e.ConnectionStatus, to the plugin observable, while the compiled getter is passed
        // separately for reading values. The trailing flags are false, false here, as in every
        // single-property helper, whereas the per-property stages of the multi-property helpers
        // pass false, true.
        return new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<global::VelaShell.Core.Models.SessionStatus>(__plugin, obj, ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TerminalTabViewModel, global::VelaShell.Core.Models.SessionStatus>>)(static __e => __e.ConnectionStatus)).Body, "ConnectionStatus", static __pluginObj => ((global::VelaShell.ViewModels.TerminalTabViewModel)__pluginObj).ConnectionStatus, false, false);
    }

    /// <summary>
    /// InterceptsLocation binds this method to one WhenAnyValue call site, identified by the
    /// version argument 1 and the encoded location string. Only objectToMonitor is forwarded: the
    /// property expressions, their captured text and the caller file and line are taken to match
    /// the call's signature, but the helper fixes which properties are watched. Editing the lambdas
    /// at the call site therefore does not change what is observed.
    /// </summary>
    [global::System.Runtime.CompilerServices.InterceptsLocation(1, @"7uOy+HI8s6mSEkCkbiQls5o8AQBNYWluV2luZG93Vmlld01vZGVsLmNz")]
    internal static global::System.IObservable<PropertyValues<bool, string>> __Intercept_WhenAnyValue_00002D7F64E182BC(
        this global::VelaShell.ViewModels.TerminalTabViewModel objectToMonitor,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TerminalTabViewModel, bool>> property1,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TerminalTabViewModel, string>> property2,
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property1")] string property1Expression = "",
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property2")] string property2Expression = "",
        [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
        [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
        => __WhenAnyValue_00002D7F64E182BC(objectToMonitor);

    /// <summary>
    /// Watches IsConnected and Title and returns them as PropertyValues&lt;bool, string&gt;, with
    /// IsConnected in the first slot.
    /// </summary>
    private static global::System.IObservable<PropertyValues<bool, string>> __WhenAnyValue_00002D7F64E182BC(global::VelaShell.ViewModels.TerminalTabViewModel obj)
    {
        // The plain IsConnected observable is created before the plugin lookup and is kept only
        // when the lookup returns null; when a plugin is found, this instance is dropped unused.
        var __stage_1 = new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "IsConnected", static __x => ((global::VelaShell.ViewModels.TerminalTabViewModel)__x).IsConnected, true);

        // Plugin lookup

        var __plugin = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "IsConnected", 10, false);

        // Holds whichever IsConnected stream the lookup selects; both branches below assign it
        // before it is read.
        global::System.IObservable<bool> __stage_2;

        if (__plugin is null)
        {
            // No plugin: reuse the plain stage built above instead of constructing a second one.
            __stage_2 = __stage_1;
        }
        else
        {
            // Plugin path for IsConnected, given the expression body e.IsConnected and the same
            // cast-and-get reader as the plain path.
            __stage_2 = new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(__plugin, obj, ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TerminalTabViewModel, bool>>)(static __e => __e.IsConnected)).Body, "IsConnected", static __pluginObj => ((global::VelaShell.ViewModels.TerminalTabViewModel)__pluginObj).IsConnected, false, true);
        }
        // Title goes through the same build-then-look-up sequence with its own lookup, so each
        // property can independently be plain or plugin-backed; for example, a plugin found only
        // for Title gives a plain IsConnected stage and a plugin Title stage.
        var __stage_3 = new global::ReactiveUI.Binding.Observables.PropertyObservable<string>(obj, "Title", static __x => ((global::VelaShell.ViewModels.TerminalTabViewModel)__x).Title, true);

        // Plugin lookup

        var __plugin_2 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "Title", 10, false);

        // Receives either the plain Title stage or its plugin replacement.
        global::System.IObservable<string> __stage_4;

        // The decision depends only on the Title lookup, not on what happened for IsConnected.
        if (__plugin_2 is null)
        {
            __stage_4 = __stage_3;
        }
        else
        {
            // Plugin path for Title, built from the expression body e.Title and a static reader of
            // Title.
            __stage_4 = new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<string>(__plugin_2, obj, ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TerminalTabViewModel, string>>)(static __e => __e.Title)).Body, "Title", static __pluginObj => ((global::VelaShell.ViewModels.TerminalTabViewModel)__pluginObj).Title, false, true);
        }
        // CombineLatestSignal joins the IsConnected and Title stages, and the selector places x
        // (bool) and y (string) into PropertyValues in argument order. Swapping the stages would
        // also require swapping the type arguments and the declared return type.
        return new global::ReactiveUI.Primitives.Advanced.CombineLatestSignal<bool, string, PropertyValues<bool, string>>(__stage_2, __stage_4, static (x, y) => new PropertyValues<bool, string>(x, y));
    }

    /// <summary>
    /// Intercepts a WhenAnyValue call that watches SyncChannel on a TerminalTabViewModel; as with
    /// the other interceptors, only the monitored object reaches the helper.
    /// </summary>
    [global::System.Runtime.CompilerServices.InterceptsLocation(1, @"7uOy+HI8s6mSEkCkbiQls5pyAQBNYWluV2luZG93Vmlld01vZGVsLmNz")]
    internal static global::System.IObservable<global::System.Nullable<global::VelaShell.Services.SyncInputChannel>> __Intercept_WhenAnyValue_00002D7EF0F9F3D0(
        this global::VelaShell.ViewModels.TerminalTabViewModel objectToMonitor,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TerminalTabViewModel, global::System.Nullable<global::VelaShell.Services.SyncInputChannel>>> property1,
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property1")] string property1Expression = "",
        [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
        [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
        => __WhenAnyValue_00002D7EF0F9F3D0(objectToMonitor);

    /// <summary>
    /// SyncChannel is a nullable SyncInputChannel, so both the plain and the plugin path produce
    /// Nullable&lt;SyncInputChannel&gt; values, including null when no channel is set.
    /// </summary>
    private static global::System.IObservable<global::System.Nullable<global::VelaShell.Services.SyncInputChannel>> __WhenAnyValue_00002D7EF0F9F3D0(global::VelaShell.ViewModels.TerminalTabViewModel obj)
    {
        // Plugin lookup

        var __plugin = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "SyncChannel", 10, false);

        // Without a plugin the plain observable is returned directly; no intermediate stage is
        // needed for a single property.
        if (__plugin is null)
        {
            // The reader casts the observed object to TerminalTabViewModel and returns SyncChannel
            // as the nullable value.
            return new global::ReactiveUI.Binding.Observables.PropertyObservable<global::System.Nullable<global::VelaShell.Services.SyncInputChannel>>(obj, "SyncChannel", static __x => ((global::VelaShell.ViewModels.TerminalTabViewModel)__x).SyncChannel, true);
        }

        // Plugin path, given the expression body e.SyncChannel, the property name and the static
        // reader.
        return new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<global::System.Nullable<global::VelaShell.Services.SyncInputChannel>>(__plugin, obj, ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TerminalTabViewModel, global::System.Nullable<global::VelaShell.Services.SyncInputChannel>>>)(static __e => __e.SyncChannel)).Body, "SyncChannel", static __pluginObj => ((global::VelaShell.ViewModels.TerminalTabViewModel)__pluginObj).SyncChannel, false, false);
    }

    /// <summary>
    /// Intercepts a WhenAnyValue call that has a selector, on a PluginProtocolFieldViewModel.
    /// Unlike the other interceptors it forwards the selector along with the object, and the
    /// selector's Func&lt;bool, bool&gt; signature fixes the bool result type.
    /// </summary>
    [global::System.Runtime.CompilerServices.InterceptsLocation(1, @"Z8+giClUak8VCJ8Dca/PApQQAABQbHVnaW5Qcm90b2NvbEZpZWxkVmlld01vZGVsLmNz")]
    internal static global::System.IObservable<bool> __Intercept_WhenAnyValue_00000D0FD2F9DB09(
        this global::VelaShell.ViewModels.PluginProtocolFieldViewModel objectToMonitor,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.PluginProtocolFieldViewModel, bool>> property1,
        global::System.Func<bool, bool> selector,
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property1")] string property1Expression = "",
        [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
        [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
        => __WhenAnyValue_00000D0FD2F9DB09(objectToMonitor, selector);

    /// <summary>
    /// Observes IsRefreshing and passes each value through the caller's selector before it reaches
    /// subscribers.
    /// </summary>
    private static global::System.IObservable<bool> __WhenAnyValue_00000D0FD2F9DB09(global::VelaShell.ViewModels.PluginProtocolFieldViewModel obj, global::System.Func<bool, bool> selector)
    {
        // Plugin lookup

        var __plugin = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "IsRefreshing", 10, false);

        // No plain stage is built ahead of the lookup here; each branch constructs exactly one
        // observable and assigns it to this variable.
        global::System.IObservable<bool> __stage_2;

        if (__plugin is null)
        {
            // Plain path: reads IsRefreshing by casting the observed object to
            // PluginProtocolFieldViewModel.
            __stage_2 = new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "IsRefreshing", __x => ((global::VelaShell.ViewModels.PluginProtocolFieldViewModel)__x).IsRefreshing, true);
        }
        else
        {
            // Plugin path for IsRefreshing, passing false, false as the trailing flags like the
            // other single-property helpers.
            __stage_2 = new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(__plugin, obj, ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.PluginProtocolFieldViewModel, bool>>)(static __e => __e.IsRefreshing)).Body, "IsRefreshing", static __pluginObj => ((global::VelaShell.ViewModels.PluginProtocolFieldViewModel)__pluginObj).IsRefreshing, false, false);
        }

        // MapSignal wraps whichever stream was chosen together with the selector, so the selector
        // sees IsRefreshing values on both paths and produces the bool that callers receive.
        return new global::ReactiveUI.Primitives.Signals.MapSignal<bool, bool>(__stage_2, selector);
    }

    /// <summary>
    /// Intercepts a WhenAnyValue call watching SelectedProcess on a ProcessManagerViewModel; the
    /// expression argument is not consulted.
    /// </summary>
    [global::System.Runtime.CompilerServices.InterceptsLocation(1, @"y8kT4CRw6/yEqX4v9nbTUGsIAABQcm9jZXNzTWFuYWdlclZpZXdNb2RlbC5jcw==")]
    internal static global::System.IObservable<global::VelaShell.ViewModels.ProcessRowViewModel> __Intercept_WhenAnyValue_00001931FDA2C041(
        this global::VelaShell.ViewModels.ProcessManagerViewModel objectToMonitor,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.ProcessManagerViewModel, global::VelaShell.ViewModels.ProcessRowViewModel>> property1,
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property1")] string property1Expression = "",
        [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
        [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
        => __WhenAnyValue_00001931FDA2C041(objectToMonitor);

    /// <summary>
    /// Produces a stream of ProcessRowViewModel values, the current SelectedProcess as read by the
    /// getter.
    /// </summary>
    private static global::System.IObservable<global::VelaShell.ViewModels.ProcessRowViewModel> __WhenAnyValue_00001931FDA2C041(global::VelaShell.ViewModels.ProcessManagerViewModel obj)
    {
        // Plugin lookup
        var __plugin = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "SelectedProcess", 10, false);

        // A null lookup returns the plain observable straight away.
        if (__plugin is null)
        {
            // The static reader casts to ProcessManagerViewModel and returns SelectedProcess.
            return new global::ReactiveUI.Binding.Observables.PropertyObservable<global::VelaShell.ViewModels.ProcessRowViewModel>(obj, "SelectedProcess", static __x => ((global::VelaShell.ViewModels.ProcessManagerViewModel)__x).SelectedProcess, true);
        }

        // Plugin path, given the expression body e.SelectedProcess and the same reader.
        return new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<global::VelaShell.ViewModels.ProcessRowViewModel>(__plugin, obj, ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.ProcessManagerViewModel, global::VelaShell.ViewModels.ProcessRowViewModel>>)(static __e => __e.SelectedProcess)).Body, "SelectedProcess", static __pluginObj => ((global::VelaShell.ViewModels.ProcessManagerViewModel)__pluginObj).SelectedProcess, false, false);
    }

    /// <summary>
    /// Intercepts a three-property WhenAnyValue on ProcessManagerViewModel; the three expressions
    /// and their captured text are accepted, but only the object is passed on.
    /// </summary>
    [global::System.Runtime.CompilerServices.InterceptsLocation(1, @"y8kT4CRw6/yEqX4v9nbTUMEKAABQcm9jZXNzTWFuYWdlclZpZXdNb2RlbC5jcw==")]
    internal static global::System.IObservable<PropertyValues<string, bool, bool>> __Intercept_WhenAnyValue_000019320FFBBD66(
        this global::VelaShell.ViewModels.ProcessManagerViewModel objectToMonitor,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.ProcessManagerViewModel, string>> property1,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.ProcessManagerViewModel, bool>> property2,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.ProcessManagerViewModel, bool>> property3,
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property1")] string property1Expression = "",
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property2")] string property2Expression = "",
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property3")] string property3Expression = "",
        [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
        [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
        => __WhenAnyValue_000019320FFBBD66(objectToMonitor);

    /// <summary>
    /// Watches SearchText, ShowKernelThreads and ShowTree, in that order, and combines them into
    /// PropertyValues&lt;string, bool, bool&gt;.
    /// </summary>
    private static global::System.IObservable<PropertyValues<string, bool, bool>> __WhenAnyValue_000019320FFBBD66(global::VelaShell.ViewModels.ProcessManagerViewModel obj)
    {
        // The plain SearchText stage is built first and kept only if its lookup finds no plugin.
        var __stage_1 = new global::ReactiveUI.Binding.Observables.PropertyObservable<string>(obj, "SearchText", static __x => ((global::VelaShell.ViewModels.ProcessManagerViewModel)__x).SearchText, true);

        // Plugin lookup
        var __plugin = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "SearchText", 10, false);

        // Receives the SearchText stream that is passed to CombineLatest as its first source.
        global::System.IObservable<string> __stage_2;

        if (__plugin is null)
        {
            // No plugin for SearchText: the plain stage becomes the first source.
            __stage_2 = __stage_1;
        }
        else
        {
            // Plugin path for SearchText, with the trailing flags false, true used by every stage
            // inside a combined helper.
            __stage_2 = new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<string>(__plugin, obj, ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.ProcessManagerViewModel, string>>)(static __e => __e.SearchText)).Body, "SearchText", static __pluginObj => ((global::VelaShell.ViewModels.ProcessManagerViewModel)__pluginObj).SearchText, false, true);
        }
        // ShowKernelThreads repeats the build-then-look-up sequence with its own lookup.
        var __stage_3 = new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "ShowKernelThreads", static __x => ((global::VelaShell.ViewModels.ProcessManagerViewModel)__x).ShowKernelThreads, true);

        // Plugin lookup
        var __plugin_2 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "ShowKernelThreads", 10, false);

        // Receives the second source, the ShowKernelThreads stream.
        global::System.IObservable<bool> __stage_4;

        if (__plugin_2 is null)
        {
            // No plugin: keep the plain ShowKernelThreads stage.
            __stage_4 = __stage_3;
        }
        else
        {
            // Plugin path for ShowKernelThreads, built from the expression body
            // e.ShowKernelThreads.
            __stage_4 = new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(__plugin_2, obj, ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.ProcessManagerViewModel, bool>>)(static __e => __e.ShowKernelThreads)).Body, "ShowKernelThreads", static __pluginObj => ((global::VelaShell.ViewModels.ProcessManagerViewModel)__pluginObj).ShowKernelThreads, false, true);
        }
        // ShowTree is the third and last property, handled the same way.
        var __stage_5 = new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "ShowTree", static __x => ((global::VelaShell.ViewModels.ProcessManagerViewModel)__x).ShowTree, true);

        // Plugin lookup
        var __plugin_3 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "ShowTree", 10, false);

        // Receives the third source, the ShowTree stream.
        global::System.IObservable<bool> __stage_6;

        if (__plugin_3 is null)
        {
            // No plugin: keep the plain ShowTree stage.
            __stage_6 = __stage_5;
        }
        else
        {
            // Plugin path for ShowTree, built from the expression body e.ShowTree.
            __stage_6 = new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(__plugin_3, obj, ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.ProcessManagerViewModel, bool>>)(static __e => __e.ShowTree)).Body, "ShowTree", static __pluginObj => ((global::VelaShell.ViewModels.ProcessManagerViewModel)__pluginObj).ShowTree, false, true);
        }
        // The three streams are joined with LinqExtensions.CombineLatest instead of
        // CombineLatestSignal. The selector copies p1, p2 and p3 into PropertyValues in the order
        // the stages are passed, so slot 1 is SearchText, slot 2 is ShowKernelThreads and slot 3
        // is ShowTree.
        return global::ReactiveUI.Primitives.LinqExtensions.CombineLatest<string, bool, bool, PropertyValues<string, bool, bool>>(__stage_2, __stage_4, __stage_6, static (p1, p2, p3) => new PropertyValues<string, bool, bool>(p1, p2, p3));
    }

    /// <summary>
    /// Intercepts a three-property WhenAnyValue on SessionBatchEditViewModel, again forwarding only
    /// the monitored object.
    /// </summary>
    [global::System.Runtime.CompilerServices.InterceptsLocation(1, @"+osXR7l0fUyKa6V1Us7GqrkNAABTZXNzaW9uQmF0Y2hFZGl0Vmlld01vZGVsLmNz")]
    internal static global::System.IObservable<PropertyValues<string, bool, bool>> __Intercept_WhenAnyValue_7FFFF0B655A286EB(
        this global::VelaShell.ViewModels.SessionBatchEditViewModel objectToMonitor,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.SessionBatchEditViewModel, string>> property1,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.SessionBatchEditViewModel, bool>> property2,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.SessionBatchEditViewModel, bool>> property3,
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property1")] string property1Expression = "",
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property2")] string property2Expression = "",
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property3")] string property3Expression = "",
        [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
        [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
        => __WhenAnyValue_7FFFF0B655A286EB(objectToMonitor);

    /// <summary>
    /// Watches ValidationError, HasAnyChange and IsBusy with the same three-stage layout as the
    /// process manager helper; only the view model type and the property names differ.
    /// </summary>
    private static global::System.IObservable<PropertyValues<string, bool, bool>> __WhenAnyValue_7FFFF0B655A286EB(global::VelaShell.ViewModels.SessionBatchEditViewModel obj)
    {
        // The plain ValidationError stage, kept only when its lookup returns null.
        var __stage_1 = new global::ReactiveUI.Binding.Observables.PropertyObservable<string>(obj, "ValidationError", static __x => ((global::VelaShell.ViewModels.SessionBatchEditViewModel)__x).ValidationError, true);

        // Plugin lookup
        var __plugin = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "ValidationError", 10, false);

        // Receives the first source, the ValidationError stream.
        global::System.IObservable<string> __stage_2;

        if (__plugin is null)
        {
            // No plugin: use the plain ValidationError stage.
            __stage_2 = __stage_1;
        }
        else
        {
            // Plugin path for ValidationError, given the expression body e.ValidationError.
            __stage_2 = new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<string>(__plugin, obj, ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.SessionBatchEditViewModel, string>>)(static __e => __e.ValidationError)).Body, "ValidationError", static __pluginObj => ((global::VelaShell.ViewModels.SessionBatchEditViewModel)__pluginObj).ValidationError, false, true);
        }
        // HasAnyChange gets its own plain stage and lookup, independent of ValidationError.
        var __stage_3 = new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "HasAnyChange", static __x => ((global::VelaShell.ViewModels.SessionBatchEditViewModel)__x).HasAnyChange, true);

        // Plugin lookup
        var __plugin_2 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "HasAnyChange", 10, false);

        // Receives the second source, the HasAnyChange stream.
        global::System.IObservable<bool> __stage_4;

        if (__plugin_2 is null)
        {
            // No plugin: use the plain HasAnyChange stage.
            __stage_4 = __stage_3;
        }
        else
        {
            // Plugin path for HasAnyChange, given the expression body e.HasAnyChange.
            __stage_4 = new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(__plugin_2, obj, ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.SessionBatchEditViewModel, bool>>)(static __e => __e.HasAnyChange)).Body, "HasAnyChange", static __pluginObj => ((global::VelaShell.ViewModels.SessionBatchEditViewModel)__pluginObj).HasAnyChange, false, true);
        }
        // IsBusy is the third property, built and looked up in the same way.
        var __stage_5 = new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "IsBusy", static __x => ((global::VelaShell.ViewModels.SessionBatchEditViewModel)__x).IsBusy, true);

        // Plugin lookup
        var __plugin_3 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "IsBusy", 10, false);

        // Receives the third source, the IsBusy stream.
        global::System.IObservable<bool> __stage_6;

        if (__plugin_3 is null)
        {
            // No plugin: use the plain IsBusy stage.
            __stage_6 = __stage_5;
        }
        else
        {
            // Plugin path for IsBusy, given the expression body e.IsBusy.
            __stage_6 = new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(__plugin_3, obj, ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.SessionBatchEditViewModel, bool>>)(static __e => __e.IsBusy)).Body, "IsBusy", static __pluginObj => ((global::VelaShell.ViewModels.SessionBatchEditViewModel)__pluginObj).IsBusy, false, true);
        }
        // Result slots follow the argument order: ValidationError first, HasAnyChange second and
        // IsBusy third, matching PropertyValues<string, bool, bool>.
        return global::ReactiveUI.Primitives.LinqExtensions.CombineLatest<string, bool, bool, PropertyValues<string, bool, bool>>(__stage_2, __stage_4, __stage_6, static (p1, p2, p3) => new PropertyValues<string, bool, bool>(p1, p2, p3));
    }
}
