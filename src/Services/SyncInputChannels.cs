/*
 * Keeps a process-wide map of which terminal tab belongs to which of four sync-input channels, and
 * the brush shown for each channel. Tabs join, move between channels and leave through Join and
 * Leave. PeersOf lets a typing tab find the other tabs to copy its input to. All access goes
 * through one lock on the shared dictionary.
 */
using Avalonia.Media;
using Avalonia.Media.Immutable;
using VelaShell.ViewModels;

namespace VelaShell.Services;

public enum SyncInputChannel
{
    A,
    B,
    C,
    D
}

/// <summary>Sync-input channels: what is typed into one terminal of a channel goes to every terminal of it.</summary>
public static class SyncInputChannels
{
    /// <summary>
    /// Each terminal is in at most one channel. A tab that never calls Leave stays here and keeps
    /// getting its peers' input.
    /// </summary>
    private static readonly Dictionary<TerminalTabViewModel, SyncInputChannel> Members = [];

    public static IBrush BrushA { get; } = new ImmutableSolidColorBrush(Color.Parse("#4FA3F7"));
    public static IBrush BrushB { get; } = new ImmutableSolidColorBrush(Color.Parse("#4CAF50"));
    public static IBrush BrushC { get; } = new ImmutableSolidColorBrush(Color.Parse("#F5B041"));
    public static IBrush BrushD { get; } = new ImmutableSolidColorBrush(Color.Parse("#E57373"));

    /// <summary>
    /// Any value other than A, B or C falls to the D brush.
    /// </summary>
    public static IBrush BrushOf(SyncInputChannel channel) => channel switch
    {
        SyncInputChannel.A => BrushA,
        SyncInputChannel.B => BrushB,
        SyncInputChannel.C => BrushC,
        _ => BrushD
    };

    public static void Join(TerminalTabViewModel terminal, SyncInputChannel channel)
    {
        lock (Members)
            Members[terminal] = channel;
    }

    public static void Leave(TerminalTabViewModel terminal)
    {
        lock (Members)
            Members.Remove(terminal);
    }

    /// <summary>The other terminals of the sender's channel.</summary>
    public static IReadOnlyList<TerminalTabViewModel> PeersOf(TerminalTabViewModel terminal)
    {
        // The peers are copied into a new list inside the lock, so callers can iterate it while
        // other threads join or leave. A terminal in no channel gets an empty list.
        lock (Members)
            return Members.TryGetValue(terminal, out var channel)
                ? Members.Where(m => m.Value == channel && m.Key != terminal).Select(m => m.Key).ToList()
                : [];
    }
}
