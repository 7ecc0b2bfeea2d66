/*
 * Forces the same HTTP version and version policy onto every request before passing it to the
 * inner handler.
 */
namespace Belvara.Common.Http;

public class FixedHttpVersionMessageHandler(Version version, HttpVersionPolicy versionPolicy, HttpMessageHandler innerHandler)
    : DelegatingHandler(innerHandler)
{
    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // This overwrites whatever version the caller set on the request.
        request.Version = version;
        request.VersionPolicy = versionPolicy;
        return base.SendAsync(request, cancellationToken);
    }
}
