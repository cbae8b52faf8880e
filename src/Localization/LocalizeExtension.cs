/*
 * Three ways to reach the same string table, a XAML markup extension and two static helpers, each
 * returning Strings.Get for the given key.
 */
using Avalonia.Markup.Xaml;
using VelaShell.Core.Resources;

namespace VelaShell.Localization;

/// <summary><c>{loc:Localize KEY}</c>: the text of KEY from the string table.</summary>
public sealed class LocalizeExtension : MarkupExtension
{
    public LocalizeExtension(string key) => Key = key;

    public string Key { get; }

    public override object ProvideValue(IServiceProvider serviceProvider) => Strings.Get(Key);
}

public static class Localizer
{
    public static string S(string key) => Strings.Get(key);
}

public static class VelaStrings
{
    public static string Get(string key) => Strings.Get(key);
}
