/*
 * Talks to an SSH agent over its Unix socket to list its keys and have it sign authentication
 * data, so private keys never enter this process. GetKeys wraps each agent key as an SSH.NET key
 * source whose Sign call goes back through Sign here. Every message is framed with a 4-byte
 * big-endian length, and each request uses a fresh connection.
 */
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;
using Renci.SshNet;
using Renci.SshNet.Security;
using VelaShell.Core.Resources;

namespace VelaShell.Services.Ssh;

/// <summary>A client of the running SSH agent (the socket named by SSH_AUTH_SOCK): lists its keys and has it sign.</summary>
public sealed class SshAgent(string socketPath)
{
    private const byte RequestIdentities = 11, IdentitiesAnswer = 12, SignRequest = 13, SignResponse = 14;
    /// <summary>
    /// Sign flag that asks the agent for an RSA signature with SHA-256.
    /// </summary>
    private const uint RsaSha256 = 2;

    /// <summary>
    /// Throws when SSH_AUTH_SOCK is unset or empty, or names a path that File.Exists doesn't find.
    /// </summary>
    public static SshAgent FromEnvironment() =>
        Environment.GetEnvironmentVariable("SSH_AUTH_SOCK") is { Length: > 0 } path && File.Exists(path)
            ? new SshAgent(path)
            : throw new InvalidOperationException(Strings.Get("Connect_NoAgent"));

    /// <summary>One key source per agent key, signing through the agent.</summary>
    public IEnumerable<IPrivateKeySource> GetKeys()
    {
        var reply = Request([RequestIdentities]);
        if (reply[0] != IdentitiesAnswer)
            throw new InvalidOperationException(Strings.Get("Connect_NoAgent"));
        // The answer is the message byte, a 32-bit key count, then for each key a length-prefixed
        // key blob and a length-prefixed comment.
        var count = BinaryPrimitives.ReadUInt32BigEndian(reply.AsSpan(1));
        var at = 5;
        var keys = new List<IPrivateKeySource>();
        for (var i = 0; i < count; i++)
        {
            var blob = ReadString(reply, ref at);
            ReadString(reply, ref at);
            // The key type is the first length-prefixed string inside the blob; the copy is needed
            // because that overload takes an array.
            var type = Encoding.ASCII.GetString(ReadString([.. blob], 0));
            // Plain "ssh-rsa" keys are offered as rsa-sha2-256 and signed with the SHA-256 flag;
            // other types keep their own name and no flags.
            keys.Add(new AgentKeySource(new AgentKey(this, type == "ssh-rsa" ? "rsa-sha2-256" : type, blob, type == "ssh-rsa" ? RsaSha256 : 0)));
        }
        return keys;
    }

    /// <summary>
    /// The request is the message byte, the key blob and the data as length-prefixed strings, and
    /// the 32-bit flags. Any reply other than a sign response, such as a refusal, throws.
    /// </summary>
    private byte[] Sign(byte[] blob, byte[] data, uint flags)
    {
        var request = new MemoryStream();
        request.WriteByte(SignRequest);
        WriteString(request, blob);
        WriteString(request, data);
        Span<byte> flagBytes = stackalloc byte[4];
        BinaryPrimitives.WriteUInt32BigEndian(flagBytes, flags);
        request.Write(flagBytes);
        var reply = Request(request.ToArray());
        if (reply[0] != SignResponse)
            throw new InvalidOperationException(Strings.Get("Connect_AgentRefused"));
        var at = 1;
        return ReadString(reply, ref at);
    }

    private byte[] Request(byte[] message)
    {
        using var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
        socket.Connect(new UnixDomainSocketEndPoint(socketPath));
        using var stream = new NetworkStream(socket);
        var header = new byte[4];
        BinaryPrimitives.WriteUInt32BigEndian(header, (uint)message.Length);
        stream.Write(header);
        stream.Write(message);
        // The header buffer is reused for the reply's length. An agent that closes early makes
        // ReadExactly throw.
        stream.ReadExactly(header);
        var reply = new byte[BinaryPrimitives.ReadUInt32BigEndian(header)];
        stream.ReadExactly(reply);
        return reply;
    }

    private static byte[] ReadString(byte[] data, ref int at)
    {
        // Reads a 4-byte big-endian length and that many bytes, then moves the offset past both. A
        // length running past the data throws.
        var length = (int)BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(at));
        var value = data.AsSpan(at + 4, length).ToArray();
        at += 4 + length;
        return value;
    }

    private static byte[] ReadString(byte[] data, int at) => ReadString(data, ref at);

    private static void WriteString(Stream stream, byte[] value)
    {
        Span<byte> length = stackalloc byte[4];
        BinaryPrimitives.WriteUInt32BigEndian(length, (uint)value.Length);
        stream.Write(length);
        stream.Write(value);
    }

    private sealed class AgentKey(SshAgent agent, string name, byte[] blob, uint flags) : HostAlgorithm(name)
    {
        public override byte[] Data => blob;

        public override byte[] Sign(byte[] data) => agent.Sign(blob, data, flags);

        /// <summary>
        /// Signature checking isn't supported on agent keys; calling it throws.
        /// </summary>
        public override bool VerifySignature(byte[] data, byte[] signature) => throw new NotSupportedException();
    }

    private sealed class AgentKeySource(HostAlgorithm key) : IPrivateKeySource
    {
        public IReadOnlyCollection<HostAlgorithm> HostKeyAlgorithms { get; } = [key];
    }
}
