using System.Globalization;
using System.Net;
using System.Net.Sockets;
using Avalonia.Data.Converters;
using Avalonia.Media;
using VelaShell.Core.Models;

namespace VelaShell.Converters;

/// <summary>True when the bound SessionStatus has the name given as parameter.</summary>
public sealed class SessionStatusEqualsConverter : IValueConverter
{
    public static readonly SessionStatusEqualsConverter Instance = new();

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is SessionStatus status && string.Equals(status.ToString(), parameter as string, StringComparison.Ordinal);

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>Wraps an IPv6 address in brackets so a port can follow it.</summary>
public sealed class HostBracketConverter : IValueConverter
{
    public static readonly HostBracketConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string host && IPAddress.TryParse(host, out var ip) && ip.AddressFamily == AddressFamily.InterNetworkV6
            ? $"[{host}]"
            : value;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

public sealed class StringNotEmptyConverter : IValueConverter
{
    public static readonly StringNotEmptyConverter Instance = new();

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        !string.IsNullOrEmpty(value as string);

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>A colour string ("#RRGGBB", a colour name) to a brush; null when it does not parse.</summary>
public sealed class StringToBrushConverter : IValueConverter
{
    public static readonly StringToBrushConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string text && Color.TryParse(text, out var color) ? new SolidColorBrush(color) : null;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>A revision's device name, or a dash when it has none.</summary>
public sealed class DeviceNameConverter : IValueConverter
{
    public static readonly DeviceNameConverter Instance = new();

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string { Length: > 0 } name ? name : "—";

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>The first seven characters of a version hash.</summary>
public sealed class ShortShaConverter : IValueConverter
{
    public static readonly ShortShaConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string sha ? sha[..Math.Min(7, sha.Length)] : value;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>A UTC time as local "yyyy-MM-dd HH:mm".</summary>
public sealed class UtcToLocalTextConverter : IValueConverter
{
    public static readonly UtcToLocalTextConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        DateTime time => DateTime.SpecifyKind(time, DateTimeKind.Utc).ToLocalTime().ToString("yyyy-MM-dd HH:mm", culture),
        DateTimeOffset time => time.ToLocalTime().ToString("yyyy-MM-dd HH:mm", culture),
        _ => value
    };

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
