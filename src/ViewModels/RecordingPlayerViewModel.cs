using System.Text.RegularExpressions;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Recording;
using VelaShell.Services;

namespace VelaShell.ViewModels;

/// <summary>The recording player: the recorded sessions, and one replayed as its output came, in time.</summary>
public sealed partial class RecordingPlayerViewModel : ReactiveObject
{
    private readonly ISessionRecordingStore _store;
    private CancellationTokenSource? _playing;

    public RecordingPlayerViewModel(ISessionRecordingStore store, ISettingsService? settings)
    {
        _store = store;
        PlayCommand = ReactiveCommand.CreateFromTask(PlayAsync);
        StopCommand = ReactiveCommand.Create(() => { _playing?.Cancel(); });
    }

    public IReadOnlyList<RecordingInfo> Recordings { get; private set => this.RaiseAndSetIfChanged(ref field, value); } = [];
    public RecordingInfo? SelectedRecording { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public string Output { get; private set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public bool IsPlaying { get; private set => this.RaiseAndSetIfChanged(ref field, value); }

    /// <summary>How many times faster than it was recorded the replay runs.</summary>
    public double Speed { get; set => this.RaiseAndSetIfChanged(ref field, value); } = 1;
    public ReactiveCommand<RxVoid, RxVoid> PlayCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> StopCommand { get; }

    public async void InitializeAsync()
    {
        try
        {
            Recordings = await Task.Run(_store.List);
            SelectedRecording ??= Recordings.FirstOrDefault();
        }
        catch (IOException ex)
        {
            FireAndForget.Log(nameof(InitializeAsync), ex);
        }
    }

    private async Task PlayAsync()
    {
        if (SelectedRecording is not { } recording)
            return;
        _playing?.Cancel();
        using var playing = _playing = new CancellationTokenSource();
        IsPlaying = true;
        Output = "";
        try
        {
            var started = DateTime.UtcNow;
            foreach (var (time, output) in await Task.Run(() => _store.Read(recording)))
            {
                var due = started.AddSeconds(time / Speed) - DateTime.UtcNow;
                if (due > TimeSpan.Zero)
                    await Task.Delay(due, playing.Token);
                Output += Printable(output);
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            IsPlaying = false;
            _playing = null;
        }
    }

    /// <summary>The text of terminal output: escape sequences dropped, carriage returns before newlines folded.</summary>
    private static string Printable(string output) => Escapes().Replace(output, "").Replace("\r\n", "\n").Replace("\r", "");

    [GeneratedRegex(@"\x1B(\[[0-?]*[ -/]*[@-~]|\][^\x07\x1B]*(\x07|\x1B\\)|[@-Z\\-_])|[\x00-\x08\x0B\x0C\x0E-\x1F\x7F]")]
    private static partial Regex Escapes();
}
