using Avalonia.Controls;
using Avalonia.Media;
using Iciclecreek.Terminal;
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
            var control = _control = new TerminalControl
            {
                Background = new SolidColorBrush(Color.Parse("#1B1D23")),
                Foreground = new SolidColorBrush(Color.Parse("#E6E8EC")),
                FontSize = 13,
                Padding = new Avalonia.Thickness(6),
                Process = ""
            };
            control.TemplateApplied += (_, _) => control.AttachConnection(new ShellConnection(terminal));
            Content = control;
        };
    }

    /// <summary>Keeps the session attached while the view moves to another pane.</summary>
    public void BeginReparent() => _control?.BeginReparent();

    public void EndReparent() => _control?.EndReparent();

    /// <summary>The SSH shell seen as a pseudo-terminal: output is read from the shell, typed input goes to the tab.</summary>
    private sealed class ShellConnection(TerminalTabViewModel terminal) : IPtyConnection
    {
        public event EventHandler<PtyExitedEventArgs>? ProcessExited { add { } remove { } }

        public Stream ReaderStream => terminal.Output;
        public Stream WriterStream { get; } = new InputStream(terminal);
        public int Pid => 0;
        public int ExitCode => 0;
        public bool WaitForExit(int milliseconds) => !terminal.IsConnected;
        public void Kill() => terminal.Dispose();
        public void Resize(int cols, int rows) => terminal.Resize(cols, rows);
        public void Dispose() { }
    }

    private sealed class InputStream(TerminalTabViewModel terminal) : Stream
    {
        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => terminal.SendInput(buffer.AsSpan(offset, count));
        public override void Write(ReadOnlySpan<byte> buffer) => terminal.SendInput(buffer);
    }
}
