// Namespaces that first-commit files import without using anything from them.
namespace VelaShell.Assets
{
    internal static class AssetsNamespace;
}

namespace VelaShell.Plugin.Sdk.ShellInternal.Docking
{
    internal static class ShellInternalDockingNamespace;
}
