namespace Belvara.Common.Http;

public class FixedHttpVersionMessageHandler(Version version, HttpVersionPolicy versionPolicy, HttpMessageHandler innerHandler)
    : DelegatingHandler(innerHandler)
{
    protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        SetVersion(request);
        return base.Send(request, cancellationToken);
    }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        SetVersion(request);
        return base.SendAsync(request, cancellationToken);
    }

    private void SetVersion(HttpRequestMessage request)
    {
        request.Version = version;
        request.VersionPolicy = versionPolicy;
    }
}
