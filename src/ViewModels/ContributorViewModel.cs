using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using ReactiveUI;

namespace VelaShell.ViewModels;

/// <summary>
/// One contributor: their GitHub handle plus a lazily downloaded
/// avatar. Avatars are fetched anonymously and are cached on disk to spare
/// the unauthenticated rate limit.
/// </summary>
public sealed class ContributorViewModel : ReactiveObject
{
    /// <summary>
    /// One shared client serves every contributor, and each fetch gives up after ten seconds.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };

    // After a failed fetch we don't retry for a while: every refocus/restart of
    // the bubble view would otherwise re-fire the whole fetch set and burn the
    // unauthenticated rate budget. Shared across instances — one failure
    // signals "network/limit is down", which applies to all of them.
    private static readonly TimeSpan RetryBackoff = TimeSpan.FromMinutes(5);
    /// <summary>
    /// MinValue lets the first check pass, because now minus MinValue far exceeds the five-minute
    /// backoff.
    /// </summary>
    private static DateTime _lastFailureUtc = DateTime.MinValue;

    private Bitmap? _avatar;

    public ContributorViewModel(string handle) => Handle = handle;

    public string Handle { get; }
    public string Display => "@" + Handle;
    public string Url => "https://github.com/" + Handle;
    public string ProfileUrl => Url;
    public string Name => Display;

    /// <summary>Initial letter, shown in the bubble until the avatar loads.</summary>
    public string Initial => Handle.Length > 0 ? Handle[..1].ToUpperInvariant() : "?";

    /// <summary>The circular avatar, or <c>null</c> while loading / unavailable.</summary>
    public Bitmap? Avatar
    {
        get => _avatar;
        private set
        {
            this.RaiseAndSetIfChanged(ref _avatar, value);
            this.RaisePropertyChanged(nameof(HasAvatar));
        }
    }

    public bool HasAvatar => Avatar != null;

    /// <summary>
    /// Loads the avatar from cache or the network. A failure (rate limit, offline,
    /// unknown account) just leaves the initial-letter badge in place.
    /// </summary>
    public async Task LoadAsync()
    {
        if (Avatar != null)
            return;
        if (DateTime.UtcNow - _lastFailureUtc < RetryBackoff)
            return; // back off after a recent failure — see _lastFailureUtc

        var cacheDir = ContributorAvatarCache.Directory;
        // Lowercasing makes handles that differ only in case share one cache file.
        var file = Path.Combine(cacheDir, Handle.ToLowerInvariant() + ".png");

        try
        {
            // A cached file that decodes is reused as it is and never refreshed.
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(cacheDir);
                var bytes = await Http.GetByteArrayAsync(
                    $"https://github.com/{Handle}.png?size=96").ConfigureAwait(false);
                // The image is saved first and then decoded from disk, so fresh downloads and
                // cache hits take the same load path.
                await File.WriteAllBytesAsync(file, bytes).ConfigureAwait(false);
            }

            try
            {
                Avatar = new Bitmap(file);
            }
            catch
            {
                // A cached file that does not decode (an error page, say) is dropped, so the next try downloads again.
                File.Delete(file);
                throw;
            }
        }
        catch
        {
            // Any failure here, whether download, disk write or decode, pauses loading for every
            // contributor for five minutes.
            _lastFailureUtc = DateTime.UtcNow;
            // Leave the initial-letter badge in place.
        }
    }
}
