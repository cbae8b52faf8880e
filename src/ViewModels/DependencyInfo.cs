/*
 * Bundles a name, a license and two URL strings into one immutable value.
 */
namespace VelaShell.ViewModels;

/// <summary>
/// Two instances are equal when all four strings match.
/// </summary>
public sealed record DependencyInfo(string Name, string License, string Url, string LicenseUrl);
