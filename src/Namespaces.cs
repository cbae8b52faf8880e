// Namespaces that first-commit files import without using anything from them.
namespace VelaShell.Assets
{
    internal static class AssetsNamespace;
}

namespace VelaShell.Plugin.Sdk.ShellInternal.Docking
{
    internal static class ShellInternalDockingNamespace;
}

namespace VelaShell.Presentation.Services
{
    internal static class PresentationServicesNamespace;
}

namespace VelaShell.Core.Profiles
{
    internal static class ProfilesNamespace;
}

namespace VelaShell.Core.Sessions
{
    internal static class SessionsNamespace;
}

namespace VelaShell.Helpers
{
    internal static class HelpersNamespace;
}
