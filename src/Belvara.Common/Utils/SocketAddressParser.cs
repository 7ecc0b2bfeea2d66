/*
 * Parses text of the form Family:Size:{b,b,...} into a SocketAddress, and reads the IP address
 * back out of a SocketAddress.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace Belvara.Common.Utils;

public static class SocketAddressParser
{
    public static bool TryParse(string text, [NotNullWhen(true)] out SocketAddress? socketAddress)
    {
        socketAddress = null;
        var parts = text.Split(':', 3);
        if (parts.Length != 3
            || !Enum.TryParse<AddressFamily>(parts[0], out var family)
            || !int.TryParse(parts[1], CultureInfo.InvariantCulture, out var size)
            || !parts[2].StartsWith('{') || !parts[2].EndsWith('}'))
        {
            return false;
        }

        // The listed bytes fill positions from index 2 on, because the first two bytes hold the
        // family. With fewer bytes than size - 2 the rest stay zero, so "InterNetwork:16:{1,2}"
        // sets only bytes 2 and 3.
        var bytes = parts[2][1..^1].Split(',', StringSplitOptions.RemoveEmptyEntries);
        if (size < 2 || bytes.Length > size - 2)
        {
            return false;
        }

        var address = new SocketAddress(family, size);
        for (var i = 0; i < bytes.Length; i++)
        {
            if (!byte.TryParse(bytes[i], CultureInfo.InvariantCulture, out var b))
            {
                return false;
            }

            address[i + 2] = b;
        }

        socketAddress = address;
        return true;
    }

    public static IPAddress GetIpAddress(this SocketAddress socketAddress)
        => ((IPEndPoint)new IPEndPoint(socketAddress.Family == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0).Create(socketAddress)).Address;
}
