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
    private TerminalControl? _control;

    public TerminalView()
    {
        DataContextChanged += (_, _) =>
        {
            if (DataContext is not TerminalTabViewModel terminal)
                return;
            var control = _control = new TerminalControl { Process = "" };
            control.TemplateApplied += (_, _) => control.AttachConnection(new ShellConnection(terminal));
            Content = control;
            Apply();
        };
        AttachedToVisualTree += (_, _) =>
        {
            if (Settings is { } settings)
                settings.PropertyChanged += OnSettingsChanged;
            Apply();
        };
        DetachedFromVisualTree += (_, _) =>
        {
            if (Settings is { } settings)
                settings.PropertyChanged -= OnSettingsChanged;
        };
    }

    private static AppSettings? Settings => (Avalonia.Application.Current as App)?.Services?.GetService<ISettingsService>()?.Settings;

    private void OnSettingsChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) => Apply();

    private void Apply()
    {
        if (_control is { } control && Settings is { } settings)
            Apply(control, settings);
    }

    /// <summary>The terminal settings the control can show: font, size, padding and colours.</summary>
    private static void Apply(TerminalControl control, AppSettings settings)
    {
        control.FontFamily = new FontFamily(settings.TerminalFont);
        control.FontSize = settings.TerminalFontSize;
        control.Padding = new Avalonia.Thickness(settings.TerminalPadding);
        if (Color.TryParse(settings.TerminalForeground, out var foreground))
            control.Foreground = new SolidColorBrush(foreground);
        if (Color.TryParse(settings.TerminalBackground, out var background))
            control.Background = new SolidColorBrush(background);
        if (Color.TryParse(settings.TerminalCursorColor, out var cursor))
            control.CursorColor = cursor;
        if (Color.TryParse(settings.TerminalSelectionColor, out var selection))
            control.SelectionBrush = new SolidColorBrush(selection);
    }

    /// <summary>Keeps the session attached while the view moves to another pane.</summary>
    public void BeginReparent() => _control?.BeginReparent();

    public void EndReparent() => _control?.EndReparent();

    /// <summary>The SSH shell seen as a pseudo-terminal: output is read from the shell, typed input goes to the tab.</summary>
    private sealed class ShellConnection(TerminalTabViewModel terminal) : IPtyConnection
    {
        public event EventHandler<PtyExitedEventArgs>? ProcessExited { add { } remove { } }

        public Stream ReaderStream => terminal.Stream;
        public Stream WriterStream => terminal.Stream;
        public int Pid => 0;
        public int ExitCode => 0;
        public bool WaitForExit(int milliseconds) => !terminal.IsConnected;
        public void Kill() => terminal.Dispose();
        public void Resize(int cols, int rows) => terminal.Resize(cols, rows);
        public void Dispose() { }
    }
}
