using System.Diagnostics.Tracing;
using System.Security.Cryptography.X509Certificates;

namespace Belvara.Common.Http;

/// <summary>
/// Puts the caller's event source activity id back on the thread once the inner handler is done,
/// so events written after the response still belong to the traced call.
/// </summary>
public class TracingHttpMessageHandler(HttpMessageHandler innerHandler) : DelegatingHandler(innerHandler)
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var activityId = EventSource.CurrentThreadActivityId;
        try
        {
            return await base.SendAsync(request, cancellationToken);
        }
        finally
        {
            EventSource.SetCurrentThreadActivityId(activityId);
        }
    }
}

/// <summary>
/// Owns the client certificate of a handler chain and disposes it with the chain.
/// </summary>
public class CertificateCleanupHttpMessageHandler(HttpMessageHandler innerHandler, X509Certificate2 certificate) : DelegatingHandler(innerHandler)
{
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            certificate.Dispose();
        }

        base.Dispose(disposing);
    }
}
