using System.Diagnostics;
using System.Text;
using System.Text.Json;
using VelaShell.Core.Models;

namespace VelaShell.Core.Recording;

/// <summary>A recorded terminal session: its file, the session's name and when it began.</summary>
public sealed record RecordingInfo(string Path, string SessionName, DateTime Started)
{
    public override string ToString() => $"{Started:yyyy-MM-dd HH:mm:ss}  {SessionName}";
}

/// <summary>Records one terminal's output with its timing until disposed.</summary>
public interface ISessionRecorder : IDisposable
{
    void Write(ReadOnlySpan<byte> output);
}

public interface ISessionRecordingStore
{
    ISessionRecorder Start(SessionProfile profile, int columns, int rows);
    IReadOnlyList<RecordingInfo> List();

    /// <summary>The output of a recording, each piece with the seconds since its start.</summary>
    IReadOnlyList<(double Time, string Output)> Read(RecordingInfo recording);
}

/// <summary>Recordings as asciicast v2 files in the recordings/ folder of the config folder.</summary>
public sealed class AsciicastRecordingStore(string directory) : ISessionRecordingStore
{
    public ISessionRecorder Start(SessionProfile profile, int columns, int rows)
    {
        Directory.CreateDirectory(directory);
        var name = string.Concat(profile.DisplayName.Select(c => char.IsLetterOrDigit(c) || c is '-' or '_' or '.' ? c : '_'));
        var path = Path.Combine(directory, $"{DateTime.Now:yyyyMMdd-HHmmss-fff}-{name}.cast");
        var header = new Dictionary<string, object> { ["version"] = 2, ["width"] = columns, ["height"] = rows,
            ["timestamp"] = DateTimeOffset.Now.ToUnixTimeSeconds(), ["title"] = profile.DisplayName };
        File.WriteAllText(path, JsonSerializer.Serialize(header) + "\n");
        return new Recorder(path);
    }

    public IReadOnlyList<RecordingInfo> List() =>
        !Directory.Exists(directory) ? [] :
        Directory.GetFiles(directory, "*.cast").OrderDescending().Select(Describe).OfType<RecordingInfo>().ToList();

    /// <summary>The frames up to the last whole line; a line cut off when the recording stopped mid-write ends it.</summary>
    public IReadOnlyList<(double Time, string Output)> Read(RecordingInfo recording)
    {
        var frames = new List<(double Time, string Output)>();
        foreach (var line in File.ReadLines(recording.Path).Skip(1))
        {
            try
            {
                using var frame = JsonDocument.Parse(line);
                frames.Add((frame.RootElement[0].GetDouble(), frame.RootElement[2].GetString() ?? ""));
            }
            catch (JsonException)
            {
                break;
            }
        }
        return frames;
    }

    private static RecordingInfo? Describe(string path)
    {
        try
        {
            using var header = JsonDocument.Parse(File.ReadLines(path).First());
            return new RecordingInfo(path, header.RootElement.GetProperty("title").GetString() ?? "",
                DateTimeOffset.FromUnixTimeSeconds(header.RootElement.GetProperty("timestamp").GetInt64()).LocalDateTime);
        }
        catch (Exception ex) when (ex is JsonException or InvalidOperationException or KeyNotFoundException)
        {
            return null;
        }
    }

    private sealed class Recorder(string path) : ISessionRecorder
    {
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly Decoder _decoder = Encoding.UTF8.GetDecoder();
        private readonly StreamWriter _writer = new(path, append: true) { AutoFlush = true };

        private bool _closed;

        public void Write(ReadOnlySpan<byte> output)
        {
            if (_closed)
                return;
            var chars = new char[_decoder.GetCharCount(output, flush: false)];
            var count = _decoder.GetChars(output, chars, flush: false);
            if (count == 0)
                return;
            lock (_writer)
                if (!_closed)
                    _writer.WriteLine(JsonSerializer.Serialize(new object[] { Math.Round(_clock.Elapsed.TotalSeconds, 6), "o", new string(chars, 0, count) }));
        }

        public void Dispose()
        {
            lock (_writer)
            {
                _closed = true;
                _writer.Dispose();
            }
        }
    }
}
