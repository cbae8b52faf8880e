/*
 * Holds what a host-key prompt shows and records the user's choice. The constructor copies the
 * key's details. A known fingerprint switches the headline and description to the changed-key
 * texts. Each of the three commands sets Result, which stays null until one of them runs.
 */
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Services.Ssh;

namespace VelaShell.ViewModels;

/// <summary>A server's key the user has not trusted yet, or whose key differs from the one on record.</summary>
public sealed class HostKeyPromptViewModel : ReactiveObject
{
    private HostKeyDecision? _result;

    public HostKeyPromptViewModel(HostKeyInfo key, KnownHost? known)
    {
        Host = key.Host;
        Port = key.Port;
        KeyType = key.KeyType;
        Fingerprint = key.Fingerprint;
        RandomArt = key.RandomArt;
        // With no record of the host this stays empty, which marks an unknown key rather than a
        // changed one.
        KnownFingerprint = known?.Fingerprint ?? "";
        CancelCommand = ReactiveCommand.Create(() => { Result = HostKeyDecision.Reject; });
        TrustOnceCommand = ReactiveCommand.Create(() => { Result = HostKeyDecision.TrustOnce; });
        TrustPermanentlyCommand = ReactiveCommand.Create(() => { Result = HostKeyDecision.TrustPermanently; });
    }

    public string Host { get; }
    public int Port { get; }
    public string KeyType { get; }
    public string Fingerprint { get; }
    public string RandomArt { get; }
    public bool HasRandomArt => RandomArt.Length > 0;
    public string KnownFingerprint { get; }
    public bool HasKnownFingerprint => KnownFingerprint.Length > 0;
    public bool IsKeyChanged => HasKnownFingerprint;
    public string Headline => Strings.Get(IsKeyChanged ? "HostKey_ChangedHeadline" : "HostKey_UnknownHeadline");
    public string Description => Strings.Get(IsKeyChanged ? "HostKey_ChangedDescription" : "HostKey_UnknownDescription");

    /// <summary>
    /// Null while no decision has been made; Cancel maps to Reject, and setting it raises a change
    /// notification.
    /// </summary>
    public HostKeyDecision? Result { get => _result; private set => this.RaiseAndSetIfChanged(ref _result, value); }

    public ReactiveCommand<RxVoid, RxVoid> CancelCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> TrustOnceCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> TrustPermanentlyCommand { get; }
}
