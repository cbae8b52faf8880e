using ReactiveUI;
using VelaShell.Core.Models;

namespace VelaShell.ViewModels;

/// <summary>
/// Describes the reason a shared-credential prompt is displayed.
/// </summary>
public enum SharedCredentialPromptReason
{
    /// <summary>
    /// A recorded failure or change requires confirmation before reuse.
    /// </summary>
    RecentFailure,

    /// <summary>
    /// The pending connection is not the last successful consumer.
    /// </summary>
    CrossConsumer
}

/// <summary>
/// Carries the display data used when a shared-credential prompt is shown.
/// </summary>
/// <param name="CredentialName">
/// The name of the shared credential.
/// </param>
/// <param name="UsageCount">
/// The recorded usage count for the shared credential.
/// </param>
/// <param name="Reason">
/// The reason the prompt is being shown.
/// </param>
public sealed record SharedCredentialPromptContext(
    string CredentialName,
    int UsageCount,
    SharedCredentialPromptReason Reason);
