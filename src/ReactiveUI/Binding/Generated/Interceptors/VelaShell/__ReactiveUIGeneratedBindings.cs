/*
 * Replaces selected WhenAnyValue calls on the shell's view models with prebuilt observables: each
 * InterceptsLocation method stands in for one or more call sites and forwards its receiver to a
 * private builder. Every builder first asks ObservationAffinityChecker whether a plugin claims the
 * property on the object's runtime type, using a PropertyObservable with a static getter when none
 * does and a PluginPropertyObservable when one does. Two-property calls join two such sources
 * through CombineLatestSignal into PropertyValues. Nested paths such as FileBrowser.IsVisible
 * observe the parent link first, then SwitchMapSignal builds a leaf observable for each parent
 * instance, and UniqueSignal wraps the result with the default bool comparer.
 */
#nullable enable
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;
using System.Runtime;
using System.Security.Cryptography;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Timers;
using System.Xml.Serialization;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI.Primitives.Advanced;
using ReactiveUI.Primitives;
using VelaShell.Controls;
using VelaShell.Core.Conflict;
using VelaShell.Core.Execution;
using VelaShell.Core.Models;
using VelaShell.Core.Pipeline;
using VelaShell.Core.Security;
using VelaShell.Infrastructure.Git;
using VelaShell.Presentation.ViewModels;
using VelaShell.Services;
using VelaShell.Terminal;
using VelaShell.ViewModels;
using ReactiveUI.Avalonia;
using ReactiveUI.Binding.Helpers;
using ReactiveUI.Binding.States;
using ReactiveUI.Binding;

namespace ReactiveUI.Binding.Generated.Interceptors.VelaShell
{
    ///<summary>
    /// Contains interceptors against ReactiveUI WhenAnyValue calls for the target project.
    ///</summary>
    [ExcludeFromCodeCoverage]
    internal static partial class __ReactiveUIGeneratedBindings
    {
        /// <summary>
        /// Builds an observable of MainWindowViewModel.FileBrowser itself. The plugin lookup uses
        /// obj.GetType(), so a subclass of MainWindowViewModel can match a different plugin than
        /// the declared type would.
        /// </summary>
        private static IObservable<global::VelaShell.ViewModels.FileBrowserViewModel> __WhenAnyValue_00001834E4F12CE8(global::VelaShell.ViewModels.MainWindowViewModel obj)
        {
            //MainWindowViewModel.cs(250,45): IObservable PropertyBinding On FileBrowser -> FileBrowser
            var __hp = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "FileBrowser", 10, false);
            // A null result means no plugin ranks above the default for this type and property
            // name, so the plain property observable is used.
            if (__hp is null)
            {
                // The getter is a static lambda that casts the boxed source back to
                // MainWindowViewModel, so reading the value needs neither a captured closure nor
                // expression compilation.
                return new global::ReactiveUI.Binding.Observables.PropertyObservable<global::VelaShell.ViewModels.FileBrowserViewModel>(obj, "FileBrowser", static __o => ((global::VelaShell.ViewModels.MainWindowViewModel)__o).FileBrowser, true);
            }

            // The plugin path gets the Body of __e => __e.FileBrowser, a MemberExpression,
            // together with the property name and the same static getter. Its two trailing flags
            // differ from the plain constructor's single true, so the two sources are not
            // configured the same way.
            return new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<global::VelaShell.ViewModels.FileBrowserViewModel>(
                __hp,
                obj,
                ((Expression<Func<global::VelaShell.ViewModels.MainWindowViewModel, global::VelaShell.ViewModels.FileBrowserViewModel>>)(__e => __e.FileBrowser)).Body,
                "FileBrowser",
                static __o => ((global::VelaShell.ViewModels.MainWindowViewModel)__o).FileBrowser,
                false,
                false);
        }

        /// <summary>
        /// C# extension block: objectToMonitor is the receiver that the intercepted WhenAnyValue
        /// call was made on, here a FileBrowserViewModel.
        /// </summary>
        extension(global::VelaShell.ViewModels.FileBrowserViewModel objectToMonitor)
        {
            // The compiler redirects the call at the encoded location to this method. The string
            // is opaque location data and must stay in step with the calling source, so it should
            // not be edited by hand.
            [global::System.Runtime.CompilerServices.InterceptsLocation(1, "7uOy+HI8s6mSEkCkbiQls+tCAABNYWluV2luZG93Vmlld01vZGVsLmNz")]
            internal IObservable<bool> __Intercept_WhenAnyValue_000026C7E30314A1(
                System.Linq.Expressions.Expression<Func<global::VelaShell.ViewModels.FileBrowserViewModel, bool>> property1,
                [CallerArgumentExpression("property1")] string? property1Expression = "",
                [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
                [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
            {
                // The expression and caller-info parameters exist only to match the intercepted
                // signature. The observed property is fixed when this code is generated, so only
                // the receiver is passed on.
                return __WhenAnyValue_000026C7E30314A1(objectToMonitor);
            }
        }
        /// <summary>
        /// Builds the IsVisible observable for one FileBrowserViewModel. Besides serving its own
        /// interceptor, it is the selector that the FileBrowser.IsVisible path builder calls for
        /// each FileBrowser instance it receives.
        /// </summary>
        private static IObservable<bool> __WhenAnyValue_000026C7E30314A1(global::VelaShell.ViewModels.FileBrowserViewModel obj)
        {
            //MainWindowViewModel.cs(639,36): IObservable SimplePropertyPath On FileBrowser -> IsVisible
            var __hp = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "IsVisible", 10, false);
            // With no higher-affinity plugin, the change-notification based PropertyObservable is
            // used.
            if (__hp is null)
            {
                return new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "IsVisible", static __o => ((global::VelaShell.ViewModels.FileBrowserViewModel)__o).IsVisible, true);
            }

            // A plugin claims IsVisible on this runtime type, so observation is handed to it,
            // along with the member expression and the getter.
            return new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(
                __hp,
                obj,
                ((Expression<Func<global::VelaShell.ViewModels.FileBrowserViewModel, bool>>)(__e => __e.IsVisible)).Body,
                "IsVisible",
                static __o => ((global::VelaShell.ViewModels.FileBrowserViewModel)__o).IsVisible,
                false,
                false);
        }

        /// <summary>
        /// Receiver block for a two-property WhenAnyValue on TerminalTabViewModel (ConnectionStatus
        /// and Latency).
        /// </summary>
        extension(global::VelaShell.ViewModels.TerminalTabViewModel objectToMonitor)
        {
            // Both expression parameters are ignored below; the pair of properties and their order
            // are fixed in the builder.
            [global::System.Runtime.CompilerServices.InterceptsLocation(1, "7uOy+HI8s6mSEkCkbiQls8BEAABNYWluV2luZG93Vmlld01vZGVsLmNz")]
            internal IObservable<PropertyValues<global::VelaShell.Core.Models.SessionStatus, TimeSpan?>> __Intercept_WhenAnyValue_00002D7F6FCC0A87(
                System.Linq.Expressions.Expression<Func<global::VelaShell.ViewModels.TerminalTabViewModel, global::VelaShell.Core.Models.SessionStatus>> property1,
                System.Linq.Expressions.Expression<Func<global::VelaShell.ViewModels.TerminalTabViewModel, TimeSpan?>> property2,
                [CallerArgumentExpression("property1")] string? property1Expression = "",
                [CallerArgumentExpression("property2")] string? property2Expression = "",
                [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
                [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
            {
                // Returns pairs whose first item is ConnectionStatus and whose second is Latency,
                // matching property1 and property2.
                return __WhenAnyValue_00002D7F6FCC0A87(objectToMonitor);
            }
        }
        /// <summary>
        /// Each property gets its own plugin lookup, so ConnectionStatus can go through a plugin
        /// while Latency uses the plain observable, or the other way round.
        /// </summary>
        private static IObservable<PropertyValues<global::VelaShell.Core.Models.SessionStatus, TimeSpan?>> __WhenAnyValue_00002D7F6FCC0A87(global::VelaShell.ViewModels.TerminalTabViewModel obj)
        {
            //MainWindowViewModel.cs(954,50): IObservable SimplePropertyPath On TerminalTab -> ConnectionStatus
            var __p1 = new global::ReactiveUI.Binding.Observables.PropertyObservable<global::VelaShell.Core.Models.SessionStatus>(obj, "ConnectionStatus", static __o => ((global::VelaShell.ViewModels.TerminalTabViewModel)__o).ConnectionStatus, true);

            //MainWindowViewModel.cs(954,50): IObservable SimplePropertyPath On TerminalTab -> ConnectionStatus
            var __hp = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "ConnectionStatus", 10, false);
            // The plugin variant passes true as its last flag here, while the single-property
            // builders pass false.
            IObservable<global::VelaShell.Core.Models.SessionStatus> __p2 = __hp is null
                ? __p1
                : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<global::VelaShell.Core.Models.SessionStatus>(
                    __hp,
                    obj,
                    ((Expression<Func<global::VelaShell.ViewModels.TerminalTabViewModel, global::VelaShell.Core.Models.SessionStatus>>)(__e => __e.ConnectionStatus)).Body,
                    "ConnectionStatus",
                    static __o => ((global::VelaShell.ViewModels.TerminalTabViewModel)__o).ConnectionStatus,
                    false,
                    true);

            //MainWindowViewModel.cs(954,19): IObservable SimplePropertyPath On TerminalTab -> Latency
            var __p3 = new global::ReactiveUI.Binding.Observables.PropertyObservable<TimeSpan?>(obj, "Latency", static __o => ((global::VelaShell.ViewModels.TerminalTabViewModel)__o).Latency, true);

            //MainWindowViewModel.cs(954,19): IObservable SimplePropertyPath On TerminalTab -> Latency
            var __hp2 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "Latency", 10, false);
            // Chosen independently of __p2's choice.
            IObservable<TimeSpan?> __p4 = __hp2 is null
                ? __p3
                : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<TimeSpan?>(
                    __hp2,
                    obj,
                    ((Expression<Func<global::VelaShell.ViewModels.TerminalTabViewModel, TimeSpan?>>)(__e => __e.Latency)).Body,
                    "Latency",
                    static __o => ((global::VelaShell.ViewModels.TerminalTabViewModel)__o).Latency,
                    false,
                    true);

            // The selector's parameters __p1 and __p2 shadow the locals of the same names. Inside
            // it they are the current values, not the sources. For example, a status s with no
            // latency yields PropertyValues(s, null).
            return new global::ReactiveUI.Primitives.Advanced.CombineLatestSignal<global::VelaShell.Core.Models.SessionStatus, TimeSpan?, PropertyValues<global::VelaShell.Core.Models.SessionStatus, TimeSpan?>>(
                __p2,
                __p4,
                static (__p1, __p2) => new PropertyValues<global::VelaShell.Core.Models.SessionStatus, TimeSpan?>(__p1, __p2));
        }

        /// <summary>
        /// One receiver block serving several call sites that all observe IsConnected on a
        /// TerminalTabViewModel.
        /// </summary>
        extension(global::VelaShell.ViewModels.TerminalTabViewModel objectToMonitor)
        {
            // Three attributes route three separate call sites to this single method, so changing
            // its result affects all three.
            [global::System.Runtime.CompilerServices.InterceptsLocation(1, "7uOy+HI8s6mSEkCkbiQls/JGAABNYWluV2luZG93Vmlld01vZGVsLmNz")]
            [global::System.Runtime.CompilerServices.InterceptsLocation(1, "7uOy+HI8s6mSEkCkbiQls5NQAABNYWluV2luZG93Vmlld01vZGVsLmNz")]
            [global::System.Runtime.CompilerServices.InterceptsLocation(1, "7uOy+HI8s6mSEkCkbiQls55SAABNYWluV2luZG93Vmlld01vZGVsLmNz")]
            internal IObservable<bool> __Intercept_WhenAnyValue_00002D7E956E0E85(
                System.Linq.Expressions.Expression<Func<global::VelaShell.ViewModels.TerminalTabViewModel, bool>> property1,
                [CallerArgumentExpression("property1")] string? property1Expression = "",
                [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
                [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
            {
                // All three call sites share this builder and therefore observe the same property
                // in the same way.
                return __WhenAnyValue_00002D7E956E0E85(objectToMonitor);
            }
        }

        /// <summary>
        /// A fourth IsConnected call site with its own location string. It forwards to a separate
        /// builder whose body matches the shared one.
        /// </summary>
        extension(global::VelaShell.ViewModels.TerminalTabViewModel objectToMonitor)
        {
            [global::System.Runtime.CompilerServices.InterceptsLocation(1, "JaXM24Jqbpd9Vu+J7HFyPUQJAABUZXJtaW5hbFRhYlZpZXdNb2RlbC5jcw==")]
            internal IObservable<bool> __Intercept_WhenAnyValue_00002D7F4D8754ED(
                System.Linq.Expressions.Expression<Func<global::VelaShell.ViewModels.TerminalTabViewModel, bool>> property1,
                [CallerArgumentExpression("property1")] string? property1Expression = "",
                [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
                [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
            {
                // Forwards only the receiver; the expression and caller details are not used.
                return __WhenAnyValue_00002D7F4D8754ED(objectToMonitor);
            }
        }
        /// <summary>
        /// Builder for the IsConnected call sites noted in MainWindowViewModel.cs.
        /// </summary>
        private static IObservable<bool> __WhenAnyValue_00002D7E956E0E85(global::VelaShell.ViewModels.TerminalTabViewModel obj)
        {
            //MainWindowViewModel.cs(1112,20): IObservable SimplePropertyPath On TerminalTab -> IsConnected
            var __hp = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "IsConnected", 10, false);
            // Plugin lookup is keyed on the runtime type and the literal "IsConnected".
            if (__hp is null)
            {
                return new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "IsConnected", static __o => ((global::VelaShell.ViewModels.TerminalTabViewModel)__o).IsConnected, true);
            }

            //MainWindowViewModel.cs(1112,20): IObservable SimplePropertyPath On TerminalTab -> IsConnected
            var __p1 = new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(
                __hp,
                obj,
                ((Expression<Func<global::VelaShell.ViewModels.TerminalTabViewModel, bool>>)(__e => __e.IsConnected)).Body,
                "IsConnected",
                static __o => ((global::VelaShell.ViewModels.TerminalTabViewModel)__o).IsConnected,
                false,
                false);

            return __p1;
        }
        /// <summary>
        /// Builder for the IsConnected call site noted in TerminalTabViewModel.cs. Its logic
        /// matches the one above, so a change to how IsConnected is observed has to be made in
        /// both.
        /// </summary>
        private static IObservable<bool> __WhenAnyValue_00002D7F4D8754ED(global::VelaShell.ViewModels.TerminalTabViewModel obj)
        {
            //TerminalTabViewModel.cs: IObservable SimplePropertyPath On TerminalTab -> IsConnected
            var __hp = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "IsConnected", 10, false);
            if (__hp is null)
            {
                // Fallback when no plugin ranks higher for IsConnected on this type.
                return new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "IsConnected", static __o => ((global::VelaShell.ViewModels.TerminalTabViewModel)__o).IsConnected, true);
            }

            //TerminalTabViewModel.cs: IObservable SimplePropertyPath On TerminalTab -> IsConnected
            var __p1 = new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(
                __hp,
                obj,
                ((Expression<Func<global::VelaShell.ViewModels.TerminalTabViewModel, bool>>)(__e => __e.IsConnected)).Body,
                "IsConnected",
                static __o => ((global::VelaShell.ViewModels.TerminalTabViewModel)__o).IsConnected,
                false,
                false);

            return __p1;
        }

        /// <summary>
        /// Receiver block for WhenAnyValue on XServerToggleViewModel.IsPanelOpen.
        /// </summary>
        extension(global::VelaShell.ViewModels.XServerToggleViewModel objectToMonitor)
        {
            // Location string for a single call site.
            [global::System.Runtime.CompilerServices.InterceptsLocation(1, "7uOy+HI8s6mSEkCkbiQls6FNAABNYWluV2luZG93Vmlld01vZGVsLmNz")]
            internal IObservable<bool> __Intercept_WhenAnyValue_000031BE4A64D094(
                System.Linq.Expressions.Expression<Func<global::VelaShell.ViewModels.XServerToggleViewModel, bool>> property1,
                [CallerArgumentExpression("property1")] string? property1Expression = "",
                [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
                [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
            {
                return __WhenAnyValue_000031BE4A64D094(objectToMonitor);
            }
        }
        /// <summary>
        /// Single-property builder for IsPanelOpen, the same shape as the other bool builders: look
        /// up a plugin, else observe directly.
        /// </summary>
        private static IObservable<bool> __WhenAnyValue_000031BE4A64D094(global::VelaShell.ViewModels.XServerToggleViewModel obj)
        {
            //MainWindowViewModel.cs(389,44): IObservable SimplePropertyPath On XServerToggle -> IsPanelOpen
            var __hp = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "IsPanelOpen", 10, false);
            if (__hp is null)
            {
                return new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "IsPanelOpen", static __o => ((global::VelaShell.ViewModels.XServerToggleViewModel)__o).IsPanelOpen, true);
            }

            // Plugin path for IsPanelOpen, with the member expression and static getter.
            return new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(
                __hp,
                obj,
                ((Expression<Func<global::VelaShell.ViewModels.XServerToggleViewModel, bool>>)(__e => __e.IsPanelOpen)).Body,
                "IsPanelOpen",
                static __o => ((global::VelaShell.ViewModels.XServerToggleViewModel)__o).IsPanelOpen,
                false,
                false);
        }

        /// <summary>
        /// Receiver block for IsTunnelPanelOpen on MainWindowViewModel, a direct property with no
        /// nested path.
        /// </summary>
        extension(global::VelaShell.ViewModels.MainWindowViewModel objectToMonitor)
        {
            [global::System.Runtime.CompilerServices.InterceptsLocation(1, "7uOy+HI8s6mSEkCkbiQlsw5OAABNYWluV2luZG93Vmlld01vZGVsLmNz")]
            internal IObservable<bool> __Intercept_WhenAnyValue_0000183560B9E8B6(
                System.Linq.Expressions.Expression<Func<global::VelaShell.ViewModels.MainWindowViewModel, bool>> property1,
                [CallerArgumentExpression("property1")] string? property1Expression = "",
                [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
                [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
            {
                // Forwards to the flat IsTunnelPanelOpen builder.
                return __WhenAnyValue_0000183560B9E8B6(objectToMonitor);
            }
        }

        /// <summary>
        /// Receiver block whose call observes the nested path FileBrowser.IsVisible.
        /// </summary>
        extension(global::VelaShell.ViewModels.MainWindowViewModel objectToMonitor)
        {
            [global::System.Runtime.CompilerServices.InterceptsLocation(1, "s9zPt8LZ+fmKh2MR3yORoK8jAABNYWluV2luZG93LmF4YW1sLmNz")]
            internal IObservable<bool> __Intercept_WhenAnyValue_00001835119D6904(
                System.Linq.Expressions.Expression<Func<global::VelaShell.ViewModels.MainWindowViewModel, bool>> property1,
                [CallerArgumentExpression("property1")] string? property1Expression = "",
                [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
                [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
            {
                // Forwards to the two-level builder, which switches between FileBrowser instances.
                return __WhenAnyValue_00001835119D6904(objectToMonitor);
            }
        }

        /// <summary>
        /// Receiver block whose call observes the nested path Sidebar.IsVisible.
        /// </summary>
        extension(global::VelaShell.ViewModels.MainWindowViewModel objectToMonitor)
        {
            [global::System.Runtime.CompilerServices.InterceptsLocation(1, "s9zPt8LZ+fmKh2MR3yORoDopAABNYWluV2luZG93LmF4YW1sLmNz")]
            internal IObservable<bool> __Intercept_WhenAnyValue_000018353246A301(
                System.Linq.Expressions.Expression<Func<global::VelaShell.ViewModels.MainWindowViewModel, bool>> property1,
                [CallerArgumentExpression("property1")] string? property1Expression = "",
                [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
                [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
            {
                // Forwards to the Sidebar.IsVisible builder, which looks up the leaf plugin once
                // per Sidebar instance.
                return __WhenAnyValue_000018353246A301(objectToMonitor);
            }
        }
        /// <summary>
        /// Flat builder for IsTunnelPanelOpen; the plugin lookup uses the receiver's runtime type.
        /// </summary>
        private static IObservable<bool> __WhenAnyValue_0000183560B9E8B6(global::VelaShell.ViewModels.MainWindowViewModel obj)
        {
            //MainWindowViewModel.cs(709,11): IObservable SimplePropertyPath On MainWindowViewModel -> IsTunnelPanelOpen
            var __hp = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "IsTunnelPanelOpen", 10, false);
            if (__hp is null)
            {
                return new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(obj, "IsTunnelPanelOpen", static __o => ((global::VelaShell.ViewModels.MainWindowViewModel)__o).IsTunnelPanelOpen, true);
            }

            // Plugin-backed variant for IsTunnelPanelOpen.
            return new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(
                __hp,
                obj,
                ((Expression<Func<global::VelaShell.ViewModels.MainWindowViewModel, bool>>)(__e => __e.IsTunnelPanelOpen)).Body,
                "IsTunnelPanelOpen",
                static __o => ((global::VelaShell.ViewModels.MainWindowViewModel)__o).IsTunnelPanelOpen,
                false,
                false);
        }
        /// <summary>
        /// Builds FileBrowser.IsVisible in two stages. The outer source tracks which
        /// FileBrowserViewModel the main view model holds, and the inner one tracks IsVisible on
        /// that instance.
        /// </summary>
        private static IObservable<bool> __WhenAnyValue_00001835119D6904(global::VelaShell.ViewModels.MainWindowViewModel obj)
        {
            //MainWindowViewModel.cs(713,11): IObservable PropertyPath (WhenAnyValue on MainWindowViewModel) -> FileBrowser.IsVisible WhenAnyValue(x => x.FileBrowser.IsVisible)
            var __p1 = new global::ReactiveUI.Binding.Observables.PropertyObservable<global::VelaShell.ViewModels.FileBrowserViewModel>(obj, "FileBrowser", static __o => ((global::VelaShell.ViewModels.MainWindowViewModel)__o).FileBrowser, false);

            //MainWindowViewModel.cs(713,11): IObservable PropertyPath (WhenAnyValue on MainWindowViewModel) -> FileBrowser.IsVisible WhenAnyValue(x => x.FileBrowser.IsVisible)
            var __hp = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "FileBrowser", 10, false);
            // Plugin choice for the FileBrowser link is made once, on the main view model's type.
            IObservable<global::VelaShell.ViewModels.FileBrowserViewModel> __p2 = __hp is null
                ? __p1
                : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<global::VelaShell.ViewModels.FileBrowserViewModel>(
                    __hp,
                    obj,
                    ((Expression<Func<global::VelaShell.ViewModels.MainWindowViewModel, global::VelaShell.ViewModels.FileBrowserViewModel>>)(__e => __e.FileBrowser)).Body,
                    "FileBrowser",
                    static __o => ((global::VelaShell.ViewModels.MainWindowViewModel)__o).FileBrowser,
                    false,
                    true);

            // For each FileBrowser value from __p2, the selector builds a fresh IsVisible
            // observable via the single-property builder. For example, replacing FileBrowser A
            // with B produces an inner source on B. UniqueSignal then wraps the result with the
            // default bool comparer. The lambda's __p1 is the emitted FileBrowser, not the local
            // __p1.
            return new global::ReactiveUI.Primitives.Advanced.UniqueSignal<bool>((IObservable<bool>)new global::ReactiveUI.Primitives.Advanced.SwitchMapSignal<global::VelaShell.ViewModels.FileBrowserViewModel, bool>(__p2, static __p1 => __WhenAnyValue_000026C7E30314A1(__p1)), global::System.Collections.Generic.EqualityComparer<bool>.Default);
        }
        /// <summary>
        /// Builds Sidebar.IsVisible with the same two-stage shape as FileBrowser.IsVisible. Here
        /// the leaf observable is built inline in the selector instead of by a shared builder.
        /// </summary>
        private static IObservable<bool> __WhenAnyValue_000018353246A301(global::VelaShell.ViewModels.MainWindowViewModel obj)
        {
            //MainWindowViewModel.cs(709,42): WhenAnyValue Call Or => Sidebar.IsVisible
            var __p1 = new global::ReactiveUI.Binding.Observables.PropertyObservable<global::VelaShell.Presentation.ViewModels.SidebarViewModel>(obj, "Sidebar", static __o => ((global::VelaShell.ViewModels.MainWindowViewModel)__o).Sidebar, false);

            //MainWindowViewModel.cs(709,42): WhenAnyValue Call Or => Sidebar.IsVisible
            var __hp = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(obj.GetType(), "Sidebar", 10, false);
            // The plugin lookup for the Sidebar link runs once, on the main view model's runtime
            // type.
            IObservable<global::VelaShell.Presentation.ViewModels.SidebarViewModel> __p2 = __hp is null
                ? __p1
                : new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<global::VelaShell.Presentation.ViewModels.SidebarViewModel>(
                    __hp,
                    obj,
                    ((Expression<Func<global::VelaShell.ViewModels.MainWindowViewModel, global::VelaShell.Presentation.ViewModels.SidebarViewModel>>)(__e => __e.Sidebar)).Body,
                    "Sidebar",
                    static __o => ((global::VelaShell.ViewModels.MainWindowViewModel)__o).Sidebar,
                    false,
                    true);

            // The selector parameter __p1 is the SidebarViewModel just emitted. It shadows the
            // outer local, which the static lambda could not capture anyway.
            return new global::ReactiveUI.Primitives.Advanced.UniqueSignal<bool>((IObservable<bool>)new global::ReactiveUI.Primitives.Advanced.SwitchMapSignal<global::VelaShell.Presentation.ViewModels.SidebarViewModel, bool>(__p2, static __p1 =>
            {
                // This lookup runs once for each Sidebar instance received and uses that
                // instance's runtime type, so a derived sidebar type can select a different plugin
                // than its predecessor.
                var __hp2 = global::ReactiveUI.Binding.Fallback.ObservationAffinityChecker.FindHigherAffinityPlugin(__p1.GetType(), "IsVisible", 10, false);
                if (__hp2 is null)
                {
                    // With no plugin, IsVisible is read from the current Sidebar through a static
                    // getter.
                    return new global::ReactiveUI.Binding.Observables.PropertyObservable<bool>(__p1, "IsVisible", static __o => ((global::VelaShell.Presentation.ViewModels.SidebarViewModel)__o).IsVisible, true);
                }

                // The plugin-backed leaf is bound to this particular Sidebar instance, not to the
                // main view model.
                return new global::ReactiveUI.Binding.Observables.PluginPropertyObservable<bool>(
                    __hp2,
                    __p1,
                    ((Expression<Func<global::VelaShell.Presentation.ViewModels.SidebarViewModel, bool>>)(__e => __e.IsVisible)).Body,
                    "IsVisible",
                    static __o => ((global::VelaShell.Presentation.ViewModels.SidebarViewModel)__o).IsVisible,
                    false,
                    false);
            }), global::System.Collections.Generic.EqualityComparer<bool>.Default);
        }

        /// <summary>
        /// Receiver block for a single-property WhenAnyValue returning SessionStatus on
        /// TerminalTabViewModel.
        /// </summary>
        extension(global::VelaShell.ViewModels.TerminalTabViewModel objectToMonitor)
        {
            // Location string for this call site.
            [global::System.Runtime.CompilerServices.InterceptsLocation(1, "7uOy+HI8s6mSEkCkbiQls8w6AQBNYWluV2luZG93Vmlld01vZGVsLmNz")]
            internal IObservable<global::VelaShell.Core.Models.SessionStatus> __Intercept_WhenAnyValue_00002D7EBA152256(
                System.Linq.Expressions.Expression<Func<global::VelaShell.ViewModels.TerminalTabViewModel, global::VelaShell.Core.Models.SessionStatus>> property1,
                [CallerArgumentExpression("property1")] string? property1Expression = "",
                [global::System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "",
                [global::System.Runtime.CompilerServices.CallerLineNumber] int callerLineNumber = 0)
            {
                // Forwards only the receiver; the expression and caller details are not used.
                return __WhenAnyValue_00002D7EBA152256(objectToMonitor);
            }
        }
    }
}
