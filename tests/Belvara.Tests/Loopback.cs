using System.Net;
using System.Net.Sockets;

namespace Belvara.Tests;

internal static class Loopback
{
    /// <summary>
    /// A port on 127.0.0.1 that was free when asked: the test servers listen on it, or nothing does.
    /// </summary>
    public static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }
}
