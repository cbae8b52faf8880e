using System.Text;
using Avalonia.VisualTree;
using Iciclecreek.Terminal;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using VelaShell.Core.Data;
using VelaShell.Core.Models;
using VelaShell.Docking;
using VelaShell.Services;
using VelaShell.ViewModels;
using VelaShell.Views;

namespace VelaShell.Tests;

/// <summary>The loopback OpenSSH server that scripts/start-sshd.sh starts, and helpers to drive the program against it.</summary>
public static class Loopback
{
    public const string Host = "127.0.0.1";
    public const int Port = 2222;
    public const string User = "velatest";
    public const string Password = "velatest-pw";
    public static readonly string Dir = Environment.GetEnvironmentVariable("VELASHELL_SSHD_DIR") ?? "/tmp/velashell-sshd";

    public static T Service<T>() where T : notnull => TestApp.Current.Services!.GetRequiredService<T>();

    public static SessionProfile Profile(AuthMethod auth = AuthMethod.Password, string? password = Password, string? key = null) => new()
    {
        Name = "loopback",
        Host = Host,
        Port = Port,
        Username = User,
        AuthMethod = auth,
        Password = password,
        PrivateKeyPath = key is null ? null : Path.Combine(Dir, key)
    };

    /// <summary>A shown main window of the program in place of the last one, with no tabs, no host key on record and default settings.</summary>
    public static MainWindow MainWindow()
    {
        // The headless session may run a test on a dispatcher of its own; command results go to that one.
        ReactiveUI.RxSchedulers.MainThreadScheduler = ReactiveUI.Primitives.Concurrency.AvaloniaScheduler.For(Dispatcher.UIThread);
        TestApp.Current.MainWindow?.Close();
        var workspace = Service<DockWorkspace>();
        foreach (var document in workspace.Documents.ToList())
            workspace.RequestClose(document);
        var settings = Service<ISettingsService>().Settings;
        (settings.ConfirmFirstHostKey, settings.BlockOnHostKeyChange, settings.ProxyType) = (false, false, ProxyKind.None);
        foreach (var known in Service<IKnownHostStore>().GetAll())
            Service<IKnownHostStore>().Remove(known);
        var window = TestApp.Current.CreateMainWindow();
        window.Show();
        return window;
    }

    public static MainWindowViewModel ViewModel(this MainWindow window) => (MainWindowViewModel)window.DataContext!;

    /// <summary>Runs the UI thread until the condition holds.</summary>
    public static void WaitUntil(Func<bool> condition, int seconds = 20, Func<string>? state = null)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > deadline)
                Assert.Fail("timed out " + state?.Invoke());
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(10);
        }
    }

    /// <summary>Connects the profile from the main window and returns its terminal once the connecting tab gave way.</summary>
    public static TerminalTabViewModel Connect(MainWindow window, SessionProfile profile)
    {
        var connecting = window.ViewModel().Connect(profile);
        WaitUntil(() => connecting.HasError || !window.ViewModel().Workspace.Documents.Contains(connecting));
        Assert.False(connecting.HasError, connecting.StatusDetail);
        return window.ViewModel().Workspace.Documents.OfType<TerminalDocument>().Last().Terminal!;
    }

    /// <summary>The text on screen of the terminal view that shows <paramref name="terminal"/>; empty while its buffer is not laid out.</summary>
    public static string Screen(MainWindow window, TerminalTabViewModel terminal)
    {
        var control = window.GetVisualDescendants().OfType<VelaShell.Views.TerminalView>()
            .Where(v => v.DataContext == terminal).Select(v => v.Content).OfType<TerminalControl>().FirstOrDefault();
        try
        {
            return string.Join("\n", control?.Terminal?.GetVisibleLines() ?? []);
        }
        catch (NullReferenceException)
        {
            return "";
        }
    }

    /// <summary>Runs the UI until the terminal's screen shows <paramref name="expected"/>.</summary>
    public static string ReadUntil(MainWindow window, TerminalTabViewModel terminal, string expected)
    {
        WaitUntil(() => Screen(window, terminal).Contains(expected), state: () => Screen(window, terminal));
        return Screen(window, terminal);
    }

    /// <summary>Runs the UI thread until the task ends, and returns its result.</summary>
    public static T Await<T>(Task<T> task)
    {
        WaitUntil(() => task.IsCompleted);
        return task.GetAwaiter().GetResult();
    }

    public static void Await(Task task)
    {
        WaitUntil(() => task.IsCompleted);
        task.GetAwaiter().GetResult();
    }

    /// <summary>Clicks the item of a tab's context menu whose header is the text of <paramref name="key"/>.</summary>
    public static void TabMenu(MainWindow window, VelaShell.Docking.ViewModels.DockTabViewModel document, string key)
    {
        var items = TabOf(window, document).ContextMenu!.Items.OfType<Avalonia.Controls.MenuItem>().ToList();
        for (var i = 0; i < items.Count; i++)
            items.AddRange(items[i].Items.OfType<Avalonia.Controls.MenuItem>());
        items.First(m => (string?)m.Header == Core.Resources.Strings.Get(key))
            .RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Avalonia.Controls.MenuItem.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    public static VelaShell.Docking.Controls.DockTabItemBase TabOf(MainWindow window, VelaShell.Docking.ViewModels.DockTabViewModel document)
    {
        Dispatcher.UIThread.RunJobs();
        return window.GetVisualDescendants().OfType<VelaShell.Docking.Controls.DockTabItemBase>().Single(t => t.DataContext == document);
    }

    /// <summary>Waits for the dialog over the main window whose content has a view model of type T.</summary>
    public static (Avalonia.Controls.Window Dialog, T Model) Dialog<T>(MainWindow window)
    {
        Avalonia.Controls.Window? Find() => window.OwnedWindows.FirstOrDefault(w => w.GetVisualDescendants().Any(c => c.DataContext is T));
        WaitUntil(() => Find() is not null);
        var dialog = Find()!;
        return (dialog, (T)dialog.GetVisualDescendants().First(c => c.DataContext is T).DataContext!);
    }

    /// <summary>Waits for the dialog over <paramref name="owner"/> that shows a text containing <paramref name="text"/>.</summary>
    public static Avalonia.Controls.Window Message(Avalonia.Controls.Window owner, string text)
    {
        Avalonia.Controls.Window? Find() => owner.OwnedWindows.FirstOrDefault(w =>
            w.GetVisualDescendants().OfType<Avalonia.Controls.TextBlock>().Any(t => t.Text?.Contains(text) == true));
        WaitUntil(() => Find() is not null);
        return Find()!;
    }

    /// <summary>Clicks the button inside <paramref name="scope"/> whose tooltip or text is the text of <paramref name="key"/> (and whose DataContext is <paramref name="item"/>, if given).</summary>
    public static void Click(Avalonia.Visual scope, string key, object? item = null)
    {
        var text = Core.Resources.Strings.Get(key);
        Dispatcher.UIThread.RunJobs();
        (scope as Avalonia.Layout.Layoutable)?.UpdateLayout();
        scope.GetVisualDescendants().OfType<Avalonia.Controls.Button>()
            .First(b => (item is null || Equals(b.DataContext, item)) && (Equals(Avalonia.Controls.ToolTip.GetTip(b), text)
                || b.GetVisualDescendants().OfType<Avalonia.Controls.TextBlock>().Any(t => t.Text == text)))
            .RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Avalonia.Controls.Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>Presses the dialog's primary button (true) or its cancel button (false).</summary>
    public static void Press(Avalonia.Controls.Window dialog, bool primary)
    {
        dialog.GetVisualDescendants().OfType<Avalonia.Controls.Button>().Single(b => primary ? b.IsDefault : b.IsCancel)
            .RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Avalonia.Controls.Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    public static void Type(TerminalTabViewModel terminal, string text) => terminal.SendInput(Encoding.UTF8.GetBytes(text));
}
