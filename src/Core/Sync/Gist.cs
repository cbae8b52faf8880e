using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace VelaShell.Core.Sync;

/// <summary>One revision of the sync gist: which device wrote it, when, its version and how many lines changed.</summary>
public sealed record GistRevision(string Version, DateTime CommittedAtUtc, int Additions, int Deletions, string? DeviceName)
{
    public string VersionSha => Version;
    public DateTime UpdatedAt => CommittedAtUtc;
}

/// <summary>The gist API: create, update, read a gist, list and read its revisions.</summary>
public sealed class GistClient(string baseUrl, string token)
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(20) };
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { DefaultIgnoreCondition = JsonIgnoreCondition.Never };

    private sealed record GistFile(string? Content);
    private sealed record Gist(string Id, Dictionary<string, GistFile> Files);
    private sealed record ChangeStatus(int Additions, int Deletions);
    private sealed record Commit([property: JsonPropertyName("version")] string Version,
        [property: JsonPropertyName("committed_at")] DateTime CommittedAt, [property: JsonPropertyName("change_status")] ChangeStatus ChangeStatus);

    /// <summary>Creates a private gist with the files when <paramref name="id"/> is empty, else updates it; its id.</summary>
    public async Task<string> WriteAsync(string? id, IReadOnlyDictionary<string, string> files, CancellationToken cancellationToken = default)
    {
        var body = new { description = "VelaShell settings sync", @public = false, files = files.ToDictionary(f => f.Key, f => new { content = f.Value }) };
        var response = await SendAsync(string.IsNullOrEmpty(id) ? HttpMethod.Post : HttpMethod.Patch, string.IsNullOrEmpty(id) ? "gists" : $"gists/{id}",
            new StringContent(JsonSerializer.Serialize(body, Json), Encoding.UTF8, "application/json"), cancellationToken);
        return (await response.Content.ReadFromJsonAsync<Gist>(Json, cancellationToken))!.Id;
    }

    /// <summary>The files of the gist, or of one of its revisions.</summary>
    public async Task<IReadOnlyDictionary<string, string>> ReadAsync(string id, string? version = null, CancellationToken cancellationToken = default)
    {
        var response = await SendAsync(HttpMethod.Get, version is null ? $"gists/{id}" : $"gists/{id}/{version}", null, cancellationToken);
        var gist = (await response.Content.ReadFromJsonAsync<Gist>(Json, cancellationToken))!;
        return gist.Files.Where(f => f.Value.Content is not null).ToDictionary(f => f.Key, f => f.Value.Content!);
    }

    public async Task<IReadOnlyList<(string Version, DateTime CommittedAtUtc, int Additions, int Deletions)>> CommitsAsync(string id, CancellationToken cancellationToken = default)
    {
        var response = await SendAsync(HttpMethod.Get, $"gists/{id}/commits", null, cancellationToken);
        var commits = await response.Content.ReadFromJsonAsync<List<Commit>>(Json, cancellationToken) ?? [];
        return commits.Select(c => (c.Version, c.CommittedAt.ToUniversalTime(), c.ChangeStatus.Additions, c.ChangeStatus.Deletions)).ToList();
    }

    private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, HttpContent? content, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(method, new Uri(new Uri(baseUrl.TrimEnd('/') + "/"), path)) { Content = content };
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        request.Headers.UserAgent.ParseAdd("VelaShell");
        request.Headers.Accept.ParseAdd("application/vnd.github+json");
        var response = await Http.SendAsync(request, cancellationToken);
        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {await response.Content.ReadAsStringAsync(cancellationToken)}");
        return response;
    }
}

/// <summary>Text sealed with a passphrase: AES-GCM under a PBKDF2-SHA256 key, as salt.nonce.tag.cipher in base64.</summary>
public static class PassphraseCrypto
{
    private const int Iterations = 200_000;

    public static string Encrypt(string plain, string passphrase)
    {
        var (salt, nonce, tag) = (RandomNumberGenerator.GetBytes(16), RandomNumberGenerator.GetBytes(12), new byte[16]);
        var data = Encoding.UTF8.GetBytes(plain);
        var cipher = new byte[data.Length];
        using (var aes = new AesGcm(Key(passphrase, salt), tag.Length))
            aes.Encrypt(nonce, data, cipher, tag);
        return string.Join(".", new[] { salt, nonce, tag, cipher }.Select(Convert.ToBase64String));
    }

    /// <summary>Throws CryptographicException for a wrong passphrase or damaged text.</summary>
    public static string Decrypt(string sealedText, string passphrase)
    {
        var parts = sealedText.Split('.').Select(Convert.FromBase64String).ToArray();
        if (parts.Length != 4)
            throw new CryptographicException("Not a sealed text.");
        var plain = new byte[parts[3].Length];
        using (var aes = new AesGcm(Key(passphrase, parts[0]), parts[2].Length))
            aes.Decrypt(parts[1], parts[3], parts[2], plain);
        return Encoding.UTF8.GetString(plain);
    }

    private static byte[] Key(string passphrase, byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(passphrase, salt, Iterations, HashAlgorithmName.SHA256, 32);
}
