/*
 * Represents an HTTP body that writes no bytes and reports a known length of zero.
 */
using System.Net;

namespace Belvara.Rest.Core.Utils;

class EmptyHttpContent : HttpContent
{
    protected override Task SerializeToStreamAsync(Stream stream, TransportContext? context)
    {
        return Task.CompletedTask;
    }

    protected override bool TryComputeLength(out long length)
    {
        length = 0;
        return true;
    }
}
