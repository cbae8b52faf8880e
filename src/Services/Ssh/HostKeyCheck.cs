/*
 * Decides whether to trust a server's host key and shows the key to the user. HostKeyInfo derives
 * the SHA256 fingerprint and randomart picture from the raw key. HostKeyVerifier checks the
 * known-hosts store by host and port, then applies the settings for changed and first-seen keys.
 * When needed it asks through IHostKeyPrompt, stores keys trusted permanently and writes audit
 * entries.
 */
using System.Security.Cryptography;
using System.Text;
using VelaShell.Core.Data;
using VelaShell.Core.Models;

namespace VelaShell.Services.Ssh;

public enum HostKeyDecision
{
    Reject,
    TrustOnce,
    TrustPermanently
}

/// <summary>The key a server showed, as the user sees it.</summary>
public sealed record HostKeyInfo(string Host, int Port, string KeyType, byte[] Key)
{
    /// <summary>
    /// Base64 of the key's digest with the "=" padding removed, after an "SHA256:" prefix.
    /// </summary>
    public string Fingerprint => "SHA256:" + Convert.ToBase64String(SHA256.HashData(Key)).TrimEnd('=');

    /// <summary>The OpenSSH "drunken bishop" picture of the key's SHA256 digest.</summary>
    public string RandomArt
    {
        get
        {
            const int width = 17, height = 9;
            const string symbols = " .o+=*BOX@%&#/^SE";
            var cells = new int[width, height];
            int x = width / 2, y = height / 2;
            // The 32 digest bytes give 128 moves, four per byte taken two bits at a time from the
            // low end. Bit 0 picks right or left and bit 1 picks down or up, clamped at the edges.
            // Byte 27 moves right-down, left-down, right-up, then left-up.
            foreach (var b in SHA256.HashData(Key))
            {
                for (var shift = 0; shift < 8; shift += 2)
                {
                    var step = (b >> shift) & 3;
                    x = Math.Clamp(x + ((step & 1) != 0 ? 1 : -1), 0, width - 1);
                    y = Math.Clamp(y + ((step & 2) != 0 ? 1 : -1), 0, height - 1);
                    // Visit counts stop at 14 so they never reach the two marker symbols at the
                    // end of the string.
                    if (cells[x, y] < symbols.Length - 3)
                        cells[x, y]++;
                }
            }
            cells[width / 2, height / 2] = symbols.Length - 2;
            // The end marker is written after the start marker, so it wins when the walk ends at
            // the centre.
            cells[x, y] = symbols.Length - 1;
            var art = new StringBuilder("+---[SHA256]------+\n");
            for (var row = 0; row < height; row++)
            {
                art.Append('|');
                for (var col = 0; col < width; col++)
                    art.Append(symbols[cells[col, row]]);
                art.Append("|\n");
            }
            return art.Append("+-----------------+").ToString();
        }
    }
}

/// <summary>Asks the user whether to trust a host key; known is the key on record when it changed.</summary>
public interface IHostKeyPrompt
{
    Task<HostKeyDecision> AskAsync(HostKeyInfo key, KnownHost? known);
}

/// <summary>Decides whether a server's key is trusted, from the known-hosts store, the settings and the user.</summary>
public sealed class HostKeyVerifier(IKnownHostStore knownHosts, ISettingsService settings, IHostKeyPrompt prompt, IAuditLogService audit)
{
    /// <summary>
    /// Compares only the fingerprint stored for this host and port; the key type isn't checked.
    /// </summary>
    public bool IsKnown(HostKeyInfo key) => knownHosts.Find(key.Host, key.Port)?.Fingerprint == key.Fingerprint;

    public async Task<bool> VerifyAsync(HostKeyInfo key)
    {
        var known = knownHosts.Find(key.Host, key.Port);
        // A matching key returns at once, with no prompt and no audit entry.
        if (known is not null && known.Fingerprint == key.Fingerprint)
            return true;
        var where = $"{key.Host}:{key.Port} {key.KeyType} {key.Fingerprint}";
        // With blocking on, a changed key is audited as a problem and thrown as an exception
        // before the user is asked.
        if (known is not null && settings.Settings.BlockOnHostKeyChange)
        {
            audit.Record("HostKey", "Changed key blocked", null, $"{where} (was {known.Fingerprint})", isProblem: true);
            throw new HostKeyChangedException(key, known);
        }
        // A first-seen key is trusted and stored without asking unless the settings want
        // confirmation; a changed key always prompts here.
        var decision = known is null && !settings.Settings.ConfirmFirstHostKey
            ? HostKeyDecision.TrustPermanently
            : await prompt.AskAsync(key, known);
        if (decision == HostKeyDecision.TrustPermanently)
            knownHosts.Trust(new KnownHost(key.Host, key.Port, key.KeyType, key.Fingerprint));
        // Any decision on a changed key is audited as a problem. A rejected new key leaves no
        // entry. Trust-once is never stored, so the next connection asks again.
        if (known is not null)
            audit.Record("HostKey", decision == HostKeyDecision.Reject ? "Changed key rejected" : "Changed key trusted", null,
                $"{where} (was {known.Fingerprint})", isProblem: true);
        else if (decision != HostKeyDecision.Reject)
            audit.Record("HostKey", decision == HostKeyDecision.TrustPermanently ? "Trusted" : "Trusted once", null, where);
        return decision != HostKeyDecision.Reject;
    }
}

/// <summary>
/// The message is built from the host and from both the stored and the new fingerprint.
/// </summary>
public sealed class HostKeyChangedException(HostKeyInfo key, KnownHost known)
    : Exception(Core.Resources.Strings.Format("HostKey_ChangedBlocked", key.Host, known.Fingerprint, key.Fingerprint));
