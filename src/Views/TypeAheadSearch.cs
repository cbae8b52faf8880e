/*
 * Keeps a typed prefix for type-ahead lookup and finds the list index it selects. Append drops
 * control characters and clears the prefix once more than Timeout has passed since the last
 * accepted input. It then returns the grown prefix. FindMatch scans names cyclically and
 * case-insensitively, starting from the current index.
 */
using System.Text;

namespace VelaShell.Views;

// 列表"输入即匹配"的状态机：可打印字符累积成词头，静默超过 Timeout 后重新开始一轮检索。
// _time 是检索时钟的注入缝，测试时无需让线程睡满整秒；默认用 TimeProvider.System。
internal sealed class TypeAheadSearch
{
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(1);

    private readonly TimeProvider _time;
    private readonly StringBuilder _term;
    private long _lastInput;

    public TypeAheadSearch(TimeProvider? timeProvider = null)
    {
        _time = timeProvider ?? TimeProvider.System;
        _term = new StringBuilder();
    }

    public string? Append(string? text)
    {
        long now = _time.GetTimestamp();
        // Time is measured from the last accepted input only, because rejected input never updates
        // _lastInput. For example, 'a' at 0s, control-only text at 0.8s and 'b' at 1.5s gives "b",
        // not "ab".
        if (_term.Length > 0 && _time.GetElapsedTime(_lastInput, now) > Timeout)
            _term.Clear();

        string chars = new string((text ?? string.Empty).Where(c => !char.IsControl(c)).ToArray());
        // Whitespace cannot start a prefix, but a space after existing characters is kept, so "my
        // f" can still match.
        if (chars.Length == 0 || (_term.Length == 0 && string.IsNullOrWhiteSpace(chars)))
            return null;

        _term.Append(chars);
        _lastInput = now;
        return _term.ToString();
    }

    public void Reset() => _term.Clear();

    // 单字符词头从当前项之后找，多字符词头从当前项起找；多字符无果且是同一字符的重复时，
    // 退回按首字符从当前项之后继续找。current 为 -1 表示尚无当前项。
    public static int FindMatch(IReadOnlyList<string?> names, int current, string term)
    {
        if (names.Count == 0 || string.IsNullOrEmpty(term))
            return -1;

        // A single character starts past the current item, so pressing it again cycles. A longer
        // prefix starts at the current item, which can keep matching as typing extends it.
        int matched = Scan(names, term.Length == 1 ? current + 1 : current, term);
        if (matched >= 0 || term.Length == 1 || !IsOneRepeatedChar(term))
            return matched;
        // For example, "aaa" with no name starting "aaa" falls back to the next name after current
        // that starts with 'a', so a held key steps through the a-items.
        return Scan(names, current + 1, term[..1]);
    }

    private static int Scan(IReadOnlyList<string?> names, int start, string prefix)
    {
        int count = names.Count;
        // A start of -1, or of count when current was the last item, wraps to 0.
        int origin = start < 0 || start >= count ? 0 : start;
        for (int step = 0; step < count; step++)
        {
            int i = (origin + step) % count;
            if (names[i]?.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) == true)
                return i;
        }
        return -1;
    }

    private static bool IsOneRepeatedChar(string term)
        => term.All(c => char.ToUpperInvariant(c) == char.ToUpperInvariant(term[0]));
}
