/*
 * Shows a terminal tab: a TerminalControl whose input and output run over the tab's SSH stream
 * through a pseudo-terminal adapter, styled from the app settings. A new control is built whenever
 * DataContext becomes a TerminalTabViewModel, and the connection is attached once its template is
 * applied. While the view is in the visual tree it follows changes to the settings and their
 * TerminalBehavior part. Apply runs at each of these points and does nothing until both the
 * control and the settings exist.
 */
using Avalonia.Controls;
using Avalonia.Media;
using Iciclecreek.Terminal;
using Microsoft.Extensions.DependencyInjection;
using VelaShell.Core.Models;
using VelaShell.Services;
using Porta.Pty;
using VelaShell.ViewModels;

namespace VelaShell.Views;

/// <summary>The body of a terminal tab: a terminal control fed from the tab's SSH shell.</summary>
public sealed class TerminalView : UserControl
{
    /// <summary>
    /// Replaced on each DataContext change to a terminal tab; the old control is dropped with the
    /// old Content.
    /// </summary>
    private TerminalControl? _control;

    public TerminalView()
    {
        DataContextChanged += (_, _) =>
        {
            if (DataContext is not TerminalTabViewModel terminal)
                return;
            var control = _control = new TerminalControl { Process = "" };
            control.TemplateApplied += (_, _) =>
            {
                // The connection is attached only after the template is applied, and the settings
                // are applied again at that moment; the Apply below covers the time before that.
                control.AttachConnection(new ShellConnection(terminal));
                Apply();
            };
            Content = control;
            Apply();
        };
        AttachedToVisualTree += (_, _) =>
        {
            // Both the settings object and its nested TerminalBehavior raise their own changes, so
            // both are subscribed. Detaching removes the handlers so the settings stop calling
            // into a view that is off screen.
            if (Settings is { } settings)
            {
                settings.PropertyChanged += OnSettingsChanged;
                settings.TerminalBehavior.PropertyChanged += OnSettingsChanged;
            }
            Apply();
        };
        DetachedFromVisualTree += (_, _) =>
        {
            if (Settings is { } settings)
            {
                settings.PropertyChanged -= OnSettingsChanged;
                settings.TerminalBehavior.PropertyChanged -= OnSettingsChanged;
            }
        };
    }

    /// <summary>
    /// Null when there is no App, service provider or ISettingsService, and then Apply does
    /// nothing.
    /// </summary>
    private static AppSettings? Settings => (Avalonia.Application.Current as App)?.Services?.GetService<ISettingsService>()?.Settings;

    private void OnSettingsChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) => Apply();

    private void Apply()
    {
        if (_control is not { } control || Settings is not { } settings)
            return;
        Apply(control, settings);
        (Padding, Background) = (new Avalonia.Thickness(settings.TerminalBehavior.Padding), control.Background);
    }

    /// <summary>The terminal settings the control can show: font, size, line height, colours, palette and style; the view pads it.</summary>
    private static void Apply(TerminalControl control, AppSettings settings)
    {
        control.FontFamily = new FontFamily(settings.TerminalFont);
        control.FontSize = settings.TerminalFontSize;
        // A colour string that does not parse leaves the current value unchanged; the same holds
        // for the cursor and selection colours below.
        if (Color.TryParse(settings.TerminalForeground, out var foreground))
            control.Foreground = new SolidColorBrush(foreground);
        if (Color.TryParse(settings.TerminalBackground, out var background))
            control.Background = new SolidColorBrush(background, settings.TerminalMode == AppTerminalMode.Glass ? 0.8 : 1);
        // Only Cyber mode gets a one-pixel border, in the VelaAccent resource brush.
        control.BorderThickness = new Avalonia.Thickness(settings.TerminalMode == AppTerminalMode.Cyber ? 1 : 0);
        control.BorderBrush = control.FindResource("VelaAccent") as IBrush;
        if (control.Options is { } options)
            options.LineHeight = Math.Max(1, settings.TerminalBehavior.LineHeight / (settings.TerminalFontSize * 1.2));
        // The eight normal colours come first and the eight bright ones follow; the palette is
        // applied only when there are exactly 16 entries.
        string[] ansi = [.. settings.AnsiNormalColors, .. settings.AnsiBrightColors];
        if (control.Options is { } terminalOptions && ansi.Length == 16)
        {
            // The terminal takes its palette when it is handed a new theme, not when its own one changes;
            // the copy holds the colours the terminal was made with, so it takes the control's foreground and background.
            var theme = new XTerm.Options.ThemeOptions(terminalOptions.Theme);
            if (control.Foreground is ISolidColorBrush fore)
                theme.Foreground = $"#{fore.Color.ToUInt32() & 0xFFFFFF:X6}";
            if (control.Background is ISolidColorBrush back)
                theme.Background = $"#{back.Color.ToUInt32() & 0xFFFFFF:X6}";
            (theme.Black, theme.Red, theme.Green, theme.Yellow, theme.Blue, theme.Magenta, theme.Cyan, theme.White,
             theme.BrightBlack, theme.BrightRed, theme.BrightGreen, theme.BrightYellow, theme.BrightBlue, theme.BrightMagenta,
             theme.BrightCyan, theme.BrightWhite) = (ansi[0], ansi[1], ansi[2], ansi[3], ansi[4], ansi[5], ansi[6], ansi[7],
                ansi[8], ansi[9], ansi[10], ansi[11], ansi[12], ansi[13], ansi[14], ansi[15]);
            terminalOptions.Theme = theme;
        }
        // A blank gutter sets the three gutter brushes to transparent; otherwise ClearValue brings
        // back the control's own brushes.
        foreach (var gutter in (Avalonia.AvaloniaProperty[])[TerminalControl.GutterPromptBrushProperty, TerminalControl.GutterSuccessBrushProperty, TerminalControl.GutterFailureBrushProperty])
            if (settings.TerminalBehavior.GutterBlank)
                control.SetValue(gutter, Brushes.Transparent);
            else
                control.ClearValue(gutter);
        if (Color.TryParse(settings.TerminalCursorColor, out var cursor))
            control.CursorColor = cursor;
        if (Color.TryParse(settings.TerminalSelectionColor, out var selection))
            control.SelectionBrush = new SolidColorBrush(selection);
    }

    /// <summary>Keeps the session attached while the view moves to another pane.</summary>
    public void BeginReparent() => _control?.BeginReparent();

    /// <summary>
    /// Ends the move that BeginReparent started.
    /// </summary>
    public void EndReparent() => _control?.EndReparent();

    /// <summary>The SSH shell seen as a pseudo-terminal: output is read from the shell, typed input goes to the tab.</summary>
    private sealed class ShellConnection(TerminalTabViewModel terminal) : IPtyConnection
    {
        /// <summary>
        /// Handlers are dropped, so this event never fires; an ended session is only seen through
        /// WaitForExit.
        /// </summary>
        public event EventHandler<PtyExitedEventArgs>? ProcessExited { add { } remove { } }

        /// <summary>
        /// The tab's single stream carries both directions: reads get shell output, writes send
        /// typed input.
        /// </summary>
        public Stream ReaderStream => terminal.Stream;
        public Stream WriterStream => terminal.Stream;
        /// <summary>
        /// There is no local process, so Pid and ExitCode are always 0.
        /// </summary>
        public int Pid => 0;
        public int ExitCode => 0;
        /// <summary>
        /// Does not wait; it returns true once the tab is no longer connected.
        /// </summary>
        public bool WaitForExit(int milliseconds) => !terminal.IsConnected;
        /// <summary>
        /// Kill disposes the tab's view model, while Dispose does nothing, so disposing the
        /// connection leaves the session open.
        /// </summary>
        public void Kill() => terminal.Dispose();
        public void Resize(int cols, int rows) => terminal.Resize(cols, rows);
        public void Dispose() { }
    }
}
