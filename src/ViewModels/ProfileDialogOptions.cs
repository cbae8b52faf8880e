/*
 * Defines the dropdown rows for the profile dialog, covering slot groups and credential sources,
 * with ToString returning each row's label. Credential rows come from three factories that set the
 * reference, the label and any shared credential together.
 */
using System;
using VelaShell.Core.Commands;
using VelaShell.Core.Credentials;
using VelaShell.Core.Resources;

namespace VelaShell.ViewModels;

/// <summary>槽位列表下拉项。Id 为 null 表示 INHERITED（继承全局槽位）。</summary>
public sealed record GroupOption(Guid? Id, string Name)
{
    public override string ToString() => Name;
}

/// <summary>
/// 下拉项：向导/编辑对话框里"用于凭据"下拉的一行。
/// <list type="bullet">
///   <item>Inline → 内联凭据</item>
///   <item>Shared → 共享凭据</item>
///   <item>Missing → 已引用但池里找不到的凭据（保留，不静默改写）</item>
/// </list>
/// </summary>
public sealed record CredentialSourceOption(
    CredentialReference? Reference, string Display, SharedCredential? Credential)
{
    public static CredentialSourceOption Inline()
        => new(null, Strings.Get("Profile_CredSourceInline"), null);

    /// <summary>
    /// The username is added in parentheses only when it is non-empty, giving "Prod (admin)" or
    /// just "Prod".
    /// </summary>
    public static CredentialSourceOption Shared(SharedCredential credential)
        => new(CredentialReference.ForShared(credential.Id),
            credential.Username.Length > 0 ? $"{credential.Name} ({credential.Username})" : credential.Name,
            credential);

    /// <summary>
    /// The unresolved reference is kept so that the selection survives, and Credential stays null.
    /// </summary>
    public static CredentialSourceOption Missing(CredentialReference reference)
        => new(reference, Strings.Get("Profile_CredSourceMissing"), null);

    public override string ToString() => Display;
}
