using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using Renci.SshNet;

namespace VelaShell.Services;

/// <summary>
/// One session's X11 forward: the server's loopback port 6000+N is forwarded to a relay on this machine's loopback,
/// which carries each X client to the running X server's socket and learns from the server's reply which windows are the client's.
/// </summary>
public sealed class X11Forward : IDisposable
{
    private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
    private readonly ForwardedPortRemote _port;
    private readonly SshClient _client;
    private readonly string _socket;
    private readonly List<X11Connection> _connections = [];

    /// <summary>Opens the forward; throws when the server refuses port 6000+<paramref name="display"/>.</summary>
    public X11Forward(SshClient client, int display, string socket)
    {
        (_client, _socket, Display) = (client, socket, display);
        _listener.Start();
        _port = new ForwardedPortRemote(IPAddress.Loopback, (uint)(6000 + display), IPAddress.Loopback, (uint)((IPEndPoint)_listener.LocalEndpoint).Port);
        client.AddForwardedPort(_port);
        try
        {
            _port.Start();
        }
        catch
        {
            Dispose();
            throw;
        }
        _ = AcceptAsync();
    }

    public int Display { get; }

    /// <summary>Raised on a pool thread when an X client comes or goes.</summary>
    public event Action? Changed;

    public IReadOnlyList<X11Connection> Connections
    {
        get
        {
            lock (_connections)
                return [.. _connections];
        }
    }

    private async Task AcceptAsync()
    {
        try
        {
            while (true)
                _ = RelayAsync(await _listener.AcceptTcpClientAsync());
        }
        catch (Exception ex) when (ex is SocketException or ObjectDisposedException)
        {
        }
    }

    private async Task RelayAsync(TcpClient forwarded)
    {
        var server = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
        var connection = new X11Connection(forwarded, server);
        try
        {
            await server.ConnectAsync(new UnixDomainSocketEndPoint(_socket));
            lock (_connections)
                _connections.Add(connection);
            Changed?.Invoke();
            var bigEndian = false;
            using var toServer = new NetworkStream(server);
            var fromClient = PumpAsync(forwarded.GetStream(), toServer, 1, head => bigEndian = head[0] == (byte)'B');
            var fromServer = PumpAsync(toServer, forwarded.GetStream(), 20, head =>
            {
                if (head[0] == 1)
                    (connection.ResourceBase, connection.ResourceMask) = bigEndian
                        ? (BinaryPrimitives.ReadUInt32BigEndian(head.AsSpan(12)), BinaryPrimitives.ReadUInt32BigEndian(head.AsSpan(16)))
                        : (BinaryPrimitives.ReadUInt32LittleEndian(head.AsSpan(12)), BinaryPrimitives.ReadUInt32LittleEndian(head.AsSpan(16)));
            });
            await Task.WhenAny(fromClient, fromServer);
        }
        catch (Exception ex) when (ex is SocketException or IOException or ObjectDisposedException)
        {
        }
        connection.Close();
        lock (_connections)
            _connections.Remove(connection);
        Changed?.Invoke();
    }

    /// <summary>Copies until the end of <paramref name="from"/>, showing its first <paramref name="headerLength"/> bytes to <paramref name="header"/>.</summary>
    private static async Task PumpAsync(Stream from, Stream to, int headerLength, Action<byte[]> header)
    {
        var (buffer, head, have) = (new byte[65536], new byte[headerLength], 0);
        try
        {
            int read;
            while ((read = await from.ReadAsync(buffer)) > 0)
            {
                if (have < headerLength)
                {
                    var take = Math.Min(read, headerLength - have);
                    Array.Copy(buffer, 0, head, have, take);
                    if ((have += take) == headerLength)
                        header(head);
                }
                await to.WriteAsync(buffer.AsMemory(0, read));
            }
        }
        catch (Exception ex) when (ex is SocketException or IOException or ObjectDisposedException)
        {
        }
    }

    public void Dispose()
    {
        _listener.Stop();
        try
        {
            _port.Stop();
            _client.RemoveForwardedPort(_port);
        }
        catch (Exception ex) when (ex is Renci.SshNet.Common.SshException or ObjectDisposedException or InvalidOperationException)
        {
        }
        foreach (var connection in Connections)
            connection.Close();
    }
}

/// <summary>One X client carried by a forward; the X server gave it the resource ids base | (0…mask).</summary>
public sealed class X11Connection(TcpClient forwarded, Socket server)
{
    public uint? ResourceBase { get; internal set; }
    public uint ResourceMask { get; internal set; }

    public bool Owns(uint resource) => ResourceBase is { } resourceBase && (resource & ~ResourceMask) == resourceBase;

    /// <summary>Ends the client: the X server drops its windows and the client sees its display go.</summary>
    public void Close()
    {
        forwarded.Dispose();
        server.Dispose();
    }
}
