/*
 * Lets UI code start asynchronous work without awaiting it, catching any failure and appending it
 * with a call-site tag to the errors log. Run wraps the work. Log is also called directly by other
 * services. OpenExternalAsync throws on failure so it can be handed to Run.
 */
using Avalonia;

namespace VelaShell.Services;

/// <summary>Runs UI-started work without awaiting it; a failure is written to the log folder with its call site.</summary>
public static class FireAndForget
{
    /// <summary>
    /// Async void has no task to observe, so everything is caught here; a throw inside work()
    /// itself is also inside the try. A null task means nothing to wait for.
    /// </summary>
    public static async void Run(Func<Task?> work, string callSite)
    {
        try
        {
            if (work() is { } task)
                await task;
        }
        catch (Exception ex)
        {
            Log(callSite, ex);
        }
    }

    public static async Task OpenExternalAsync(string url)
    {
        // Throws when there is no main window or the launcher reports it could not open the link;
        // a malformed url makes the Uri constructor throw.
        var window = (Application.Current as App)?.MainWindow;
        if (window is null || !await window.Launcher.LaunchUriAsync(new Uri(url)))
            throw new InvalidOperationException("No launcher could open " + url);
    }

    /// <summary>
    /// Only IO failures while logging are swallowed, so a full disk or locked log file never turns
    /// logging into a second error.
    /// </summary>
    internal static void Log(string callSite, Exception ex)
    {
        try
        {
            Directory.CreateDirectory(AppPaths.LogDirectory);
            File.AppendAllText(Path.Combine(AppPaths.LogDirectory, "errors.log"),
                $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{callSite}] {ex}{Environment.NewLine}");
        }
        catch (IOException)
        {
        }
    }
}
