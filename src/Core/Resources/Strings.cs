using System.Globalization;
using System.Resources;

namespace VelaShell.Core.Resources;

/// <summary>The program's one string table (Resources/Strings.resx).</summary>
public static class Strings
{
    private static readonly ResourceManager Table = new("VelaShell.Resources.Strings", typeof(Strings).Assembly);

    /// <summary>Returns the text for <paramref name="key"/>, or the key itself when the table lacks it.</summary>
    public static string Get(string key) => Table.GetString(key, CultureInfo.CurrentUICulture) ?? key;

    public static string Format(string key, params object?[] args) =>
        string.Format(CultureInfo.CurrentCulture, Get(key), args);
}
