/*
 * Routes WhenAnyValue calls made in the terminal tab, trace route, tunnel panel and X server
 * toggle view models to methods that each watch fixed, named properties. Each intercepting entry
 * point carries an InterceptsLocation attribute and passes only the monitored object, plus the
 * selector where there is one, to a private builder. The builder asks ObservationAffinityChecker
 * for a plugin, using the object's runtime type and the property name. It builds a
 * PluginPropertyObservable when a plugin comes back and a PropertyObservable otherwise.
 * Single-property builders return that stream or wrap it in a MapSignal, and the tunnel panel
 * builder joins seven streams with CombineLatest.
 */
#nullable enable

namespace ReactiveUI.Binding.Generated.Interceptors.VelaShell;

internal static partial class __ReactiveUIGeneratedBindings
{
    private static global::System.IObservable<bool> __WhenAnyValue_00002D7F4D8754ED(
        global::VelaShell.ViewModels.TerminalTabViewModel obj,
        global::System.Func<bool, bool> selector)
    {
        // GetType on obj gives its runtime type, so the lookup sees a subclass of
        // TerminalTabViewModel when one is passed. A null result sends the next line down its
        // PropertyObservable branch.
        var plugin6 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(((object)obj).GetType(), "IsConnected", 10);
        // Both branches read IsConnected through the same static getter, which casts the untyped
        // object back to TerminalTabViewModel. The lambda is static, so it captures nothing from
        // this call. The plugin branch also receives the Body of an expression tree for
        // e.IsConnected, which is the member access itself and not the whole lambda. Example: with
        // plugin6 null, observable is a PropertyObservable<bool> over "IsConnected", with true as
        // its last argument.
        global::System.IObservable<bool> observable = plugin6 is null ? new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "IsConnected", static __o => ((global::VelaShell.ViewModels.TerminalTabViewModel)__o).IsConnected, true) : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(plugin6, obj,
        ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TerminalTabViewModel, bool>>)(__e => __e.IsConnected)).Body, "IsConnected", static __o => ((global::VelaShell.ViewModels.TerminalTabViewModel)__o).IsConnected, false, false);
        // The raw bool stream is not returned. MapSignal pairs it with selector, so the caller's
        // projection of IsConnected is what this method hands back.
        return new global::ReactiveUI.Primitives.Signals.MapSignal<bool, bool>(observable, selector);
    }

    /// <summary>
    /// The attribute ties this method to one WhenAnyValue call site, identified by the encoded
    /// string, and that call runs this method instead. property1, property1Expression and the
    /// caller file and line parameters match the intercepted call's signature but are never read.
    /// The watched property is therefore ConnectionError no matter what lambda the caller passes.
    /// </summary>
    [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"JaXM24Jqbpd9Vu+J7HFyPfUMAABUZXJtaW5hbFRhYlZpZXdNb2RlbC5jcw==")]
    internal static global::System.IObservable<bool> __Intercept_WhenAnyValue_00002D7F483434EC(
        this global::VelaShell.ViewModels.TerminalTabViewModel objectToMonitor,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TerminalTabViewModel, string>> property1,
        global::System.Func<string, bool> selector,
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property1")] string property1Expression = "",
        [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
        [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0) =>
        __WhenAnyValue_00002D7F483434EC(objectToMonitor, selector);

    private static global::System.IObservable<bool> __WhenAnyValue_00002D7F483434EC(
        global::VelaShell.ViewModels.TerminalTabViewModel obj,
        global::System.Func<string, bool> selector)
    {
        // Same lookup as for IsConnected, keyed on "ConnectionError". A null plugin10 selects the
        // PropertyObservable<string> branch.
        var plugin10 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(((object)obj).GetType(), "ConnectionError", 10);
        // The getter returns the string property as declared, so the stream carries whatever
        // string ConnectionError holds, including null under the nullable context, and selector
        // has to cope with it.
        global::System.IObservable<string> observable = plugin10 is null ? new global::ReactiveUI.Binding.Observables.PropertyObservable<string>(obj, "ConnectionError", static __o => ((global::VelaShell.ViewModels.TerminalTabViewModel)__o).ConnectionError, true) : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<string>(plugin10, obj,
        ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TerminalTabViewModel, string>>)(__e => __e.ConnectionError)).Body, "ConnectionError", static __o => ((global::VelaShell.ViewModels.TerminalTabViewModel)__o).ConnectionError, false, false);
        // MapSignal<string, bool> turns the ConnectionError string stream into the bool stream
        // declared as the return type. The conversion is entirely up to the selector passed in
        // through the entry point above.
        return new global::ReactiveUI.Primitives.Signals.MapSignal<string, bool>(observable, selector);
    }

    /// <summary>
    /// This TraceRouteViewModel entry point takes no selector. Its return type is
    /// IObservable&lt;string&gt;, the same type as the Target property it watches. As with the
    /// other entry points, property1 and the caller-info parameters are accepted but not used.
    /// </summary>
    [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"Yqy8VSDL9Ed/jTW4X9yrd4kdAABUcmFjZVJvdXRlVmlld01vZGVsLmNz")]
    internal static global::System.IObservable<string> __Intercept_WhenAnyValue_7FFFF8AF6DD8AF66(
        this global::VelaShell.ViewModels.TraceRouteViewModel objectToMonitor,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TraceRouteViewModel, string>> property1,
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property1")] string property1Expression = "",
        [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
        [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0) =>
        __WhenAnyValue_7FFFF8AF6DD8AF66(objectToMonitor);

    private static global::System.IObservable<string> __WhenAnyValue_7FFFF8AF6DD8AF66(
        global::VelaShell.ViewModels.TraceRouteViewModel obj)
    {
        // The runtime type of obj and the name "Target" decide whether a plugin-backed stream is
        // used.
        var plugin8 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(((object)obj).GetType(), "Target", 10);
        // Without a selector no MapSignal wrapper is needed, so whichever observable the
        // conditional picks is returned as is. Either branch type satisfies IObservable<string>.
        return plugin8 is null ? new global::ReactiveUI.Binding.Observables.PropertyObservable<string>(obj, "Target", static __o => ((global::VelaShell.ViewModels.TraceRouteViewModel)__o).Target, true) : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<string>(plugin8, obj,
        ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TraceRouteViewModel, string>>)(__e => __e.Target)).Body, "Target", static __o => ((global::VelaShell.ViewModels.TraceRouteViewModel)__o).Target, false, false);
    }

    /// <summary>
    /// Second TraceRouteViewModel entry point, for the bool IsRunning property, also without a
    /// selector. Subscribers therefore get the property value itself.
    /// </summary>
    [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"Yqy8VSDL9Ed/jTW4X9yrd3geAABUcmFjZVJvdXRlVmlld01vZGVsLmNz")]
    internal static global::System.IObservable<bool> __Intercept_WhenAnyValue_7FFFF8AFF52C9D34(
        this global::VelaShell.ViewModels.TraceRouteViewModel objectToMonitor,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TraceRouteViewModel, bool>> property1,
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property1")] string property1Expression = "",
        [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
        [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0) =>
        __WhenAnyValue_7FFFF8AFF52C9D34(objectToMonitor);

    private static global::System.IObservable<bool> __WhenAnyValue_7FFFF8AFF52C9D34(
        global::VelaShell.ViewModels.TraceRouteViewModel obj)
    {
        // Keyed on "IsRunning". The lookup runs on every call, so a plugin registered later is
        // picked up by later calls.
        var plugin4 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(((object)obj).GetType(), "IsRunning", 10);
        // Same two-branch choice as for Target. The static getter casts to TraceRouteViewModel, so
        // it would throw InvalidCastException only if handed an object of another type, which this
        // method never does.
        return plugin4 is null ? new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "IsRunning", static __o => ((global::VelaShell.ViewModels.TraceRouteViewModel)__o).IsRunning, true) : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(plugin4, obj,
        ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TraceRouteViewModel, bool>>)(__e => __e.IsRunning)).Body, "IsRunning", static __o => ((global::VelaShell.ViewModels.TraceRouteViewModel)__o).IsRunning, false, false);
    }

    /// <summary>
    /// Seven expression parameters stand for seven TunnelPanelViewModel properties, and their types
    /// line up with the selector's first seven type arguments. None of the expressions or their
    /// caller-argument strings are read. The forwarded call keeps only objectToMonitor and
    /// selector.
    /// </summary>
    [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"HQzEtbiKRb+AhVGHb3UWKo8QAABUdW5uZWxQYW5lbFZpZXdNb2RlbC5jcw==")]
    internal static global::System.IObservable<bool> __Intercept_WhenAnyValue_7FFFCF07C37CF4C9(
        this global::VelaShell.ViewModels.TunnelPanelViewModel objectToMonitor,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, global::VelaShell.Core.Models.SessionProfile>> property1,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, string>> property2,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, int>> property3,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, string>> property4,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, int>> property5,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, int>> property6,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, bool>> property7,
        global::System.Func<
    global::VelaShell.Core.Models.SessionProfile,
    string,
    int,
    string,
    int,
    int,
    bool, bool> selector,
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property1")] string property1Expression = "",
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property2")] string property2Expression = "",
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property3")] string property3Expression = "",
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property4")] string property4Expression = "",
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property5")] string property5Expression = "",
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property6")] string property6Expression = "",
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property7")] string property7Expression = "",
        [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
        [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0) =>
        __WhenAnyValue_7FFFCF07C37CF4C9(objectToMonitor, selector);

    private static global::System.IObservable<bool> __WhenAnyValue_7FFFCF07C37CF4C9(
        global::VelaShell.ViewModels.TunnelPanelViewModel obj,
        global::System.Func<
    global::VelaShell.Core.Models.SessionProfile,
    string,
    int,
    string,
    int,
    int,
    bool, bool> selector)
    {
        // The PropertyObservable for SelectedServer is built before the plugin lookup. It becomes
        // observable0 only when plugin28 is null; otherwise it is left unused by this method.
        global::ReactiveUI.Binding.Observables.PropertyObservable<global::VelaShell.Core.Models.SessionProfile> offender = new global::ReactiveUI.Binding.Observables.PropertyObservable<global::VelaShell.Core.Models.SessionProfile>(obj, "SelectedServer", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).SelectedServer, true);
        var plugin28 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(((object)obj).GetType(), "SelectedServer", 10);
        // For this multi-property builder the plugin branch passes true as its final argument,
        // whereas every single-property builder in this class passes false. The two groups differ
        // there by design of the call sites, so copy from the matching group when adding a
        // property.
        global::System.IObservable<global::VelaShell.Core.Models.SessionProfile> observable0 = plugin28 is null ? offender : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<global::VelaShell.Core.Models.SessionProfile>(plugin28, obj,
        ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, global::VelaShell.Core.Models.SessionProfile>>)(__e => __e.SelectedServer)).Body, "SelectedServer", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).SelectedServer, false, true);
        // NewLocalHost follows the same order: build the default observable, look up a plugin,
        // then pick one of the two.
        global::ReactiveUI.Binding.Observables.PropertyObservable<string> propertyObservable = new global::ReactiveUI.Binding.Observables.PropertyObservable<string>(obj, "NewLocalHost", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).NewLocalHost, true);
        var plugin12 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(((object)obj).GetType(), "NewLocalHost", 10);
        global::System.IObservable<string> observable2 = plugin12 is null ? propertyObservable : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<string>(plugin12, obj,
        ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, string>>)(__e => __e.NewLocalHost)).Body, "NewLocalHost", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).NewLocalHost, false, true);
        // NewLocalPort is an int property, so both candidate observables are typed int, matching
        // the selector's third type argument.
        global::ReactiveUI.Binding.Observables.PropertyObservable<int> propertyObservable0 = new global::ReactiveUI.Binding.Observables.PropertyObservable<int>(obj, "NewLocalPort", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).NewLocalPort, true);
        var plugin16 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(((object)obj).GetType(), "NewLocalPort", 10);
        global::System.IObservable<int> observable4 = plugin16 is null ? propertyObservable0 : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<int>(plugin16, obj,
        ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, int>>)(__e => __e.NewLocalPort)).Body, "NewLocalPort", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).NewLocalPort, false, true);
        // NewRemoteHost is the second string property. Its stream becomes observable6 and feeds
        // the selector's fourth argument.
        global::ReactiveUI.Binding.Observables.PropertyObservable<string> propertyObservable1 = new global::ReactiveUI.Binding.Observables.PropertyObservable<string>(obj, "NewRemoteHost", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).NewRemoteHost, true);
        var plugin20 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(((object)obj).GetType(), "NewRemoteHost", 10);
        global::System.IObservable<string> observable6 = plugin20 is null ? propertyObservable1 : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<string>(plugin20, obj,
        ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, string>>)(__e => __e.NewRemoteHost)).Body, "NewRemoteHost", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).NewRemoteHost, false, true);
        // NewRemotePort supplies the fifth, int, argument of the selector.
        global::ReactiveUI.Binding.Observables.PropertyObservable<int> propertyObservable2 = new global::ReactiveUI.Binding.Observables.PropertyObservable<int>(obj, "NewRemotePort", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).NewRemotePort, true);
        var plugin24 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(((object)obj).GetType(), "NewRemotePort", 10);
        global::System.IObservable<int> observable8 = plugin24 is null ? propertyObservable2 : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<int>(plugin24, obj,
        ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, int>>)(__e => __e.NewRemotePort)).Body, "NewRemotePort", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).NewRemotePort, false, true);
        // NewTunnelTypeIndex supplies the sixth argument, also an int.
        global::ReactiveUI.Binding.Observables.PropertyObservable<int> propertyObservable3 = new global::ReactiveUI.Binding.Observables.PropertyObservable<int>(obj, "NewTunnelTypeIndex", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).NewTunnelTypeIndex, true);
        var plugin32 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(((object)obj).GetType(), "NewTunnelTypeIndex", 10);
        global::System.IObservable<int> observable10 = plugin32 is null ? propertyObservable3 : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<int>(plugin32, obj,
        ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, int>>)(__e => __e.NewTunnelTypeIndex)).Body, "NewTunnelTypeIndex", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).NewTunnelTypeIndex, false, true);
        // ForwardToServerLoopback is the only bool among the seven and supplies the selector's
        // seventh argument.
        global::ReactiveUI.Binding.Observables.PropertyObservable<bool> propertyObservable4 = new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "ForwardToServerLoopback", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).ForwardToServerLoopback, true);
        var plugin36 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(((object)obj).GetType(), "ForwardToServerLoopback", 10);
        global::System.IObservable<bool> observable12 = plugin36 is null ? propertyObservable4 : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(plugin36, obj,
        ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.TunnelPanelViewModel, bool>>)(__e => __e.ForwardToServerLoopback)).Body, "ForwardToServerLoopback", static __o => ((global::VelaShell.ViewModels.TunnelPanelViewModel)__o).ForwardToServerLoopback, false, true);
        // The argument order here decides which property reaches each selector parameter:
        // SessionProfile, string, int, string, int, int, bool. Some swaps would still compile
        // because several positions share a type. For example, exchanging observable2 and
        // observable6 would hand NewRemoteHost to the second parameter and NewLocalHost to the
        // fourth, with no error from the compiler.
        return global::ReactiveUI.Primitives.LinqExtensions.CombineLatest(observable0, observable2, observable4, observable6, observable8, observable10, observable12, selector);
    }

    /// <summary>
    /// Entry point for XServerToggleViewModel that watches IsStarting and passes each value through
    /// selector. property1 and the caller-info parameters are not read, so the watched property
    /// does not follow the lambda given at the call site.
    /// </summary>
    [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"cioXzKch7CmGd0h1MHLRhk4GAABYU2VydmVyVG9nZ2xlVmlld01vZGVsLmNz")]
    internal static global::System.IObservable<bool> __Intercept_WhenAnyValue_000031BEEAECF5DA(
        this global::VelaShell.ViewModels.XServerToggleViewModel objectToMonitor,
        global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.XServerToggleViewModel, bool>> property1,
        global::System.Func<bool, bool> selector,
        [global::System.Runtime.CompilerServices.CallerArgumentExpression("property1")] string property1Expression = "",
        [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
        [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0) =>
        __WhenAnyValue_000031BEEAECF5DA(objectToMonitor, selector);

    private static global::System.IObservable<bool> __WhenAnyValue_000031BEEAECF5DA(
        global::VelaShell.ViewModels.XServerToggleViewModel obj,
        global::System.Func<bool, bool> selector)
    {
        // Keyed on "IsStarting". plugin8 is a local of this method only and shares nothing with
        // the plugin8 in the Target builder.
        var plugin8 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(((object)obj).GetType(), "IsStarting", 10);
        // The choice follows the other single-property builders: a PropertyObservable<bool> when
        // no plugin is found, otherwise a PluginPropertyObservable<bool> that gets the IsStarting
        // expression body and false for both trailing arguments.
        global::System.IObservable<bool> observable = plugin8 is null ? new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "IsStarting", static __o => ((global::VelaShell.ViewModels.XServerToggleViewModel)__o).IsStarting, true) : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(plugin8, obj,
        ((global::System.Linq.Expressions.Expression<global::System.Func<global::VelaShell.ViewModels.XServerToggleViewModel, bool>>)(__e => __e.IsStarting)).Body, "IsStarting", static __o => ((global::VelaShell.ViewModels.XServerToggleViewModel)__o).IsStarting, false, false);
        // MapSignal<bool, bool> applies selector to the IsStarting stream, and its result is the
        // bool stream returned to the intercepted call.
        return new global::ReactiveUI.Primitives.Signals.MapSignal<bool, bool>(observable, selector);
    }
}
