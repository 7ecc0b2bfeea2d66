namespace Belvara.Grpc.Core.HttpMessageHandlers;

/// <summary>
/// The gRPC client adds its own "grpc-dotnet/..." user agent to every call. Only that value is
/// dropped, so a user agent given in the metadata is the one that is sent.
/// </summary>
public class RemoveDefaultUserAgentHttpMessageHandler(HttpMessageHandler innerHandler) : DelegatingHandler(innerHandler)
{
    private const string UserAgentHeaderName = "User-Agent";
    private const string DefaultUserAgentPrefix = "grpc-dotnet";

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (request.Headers.TryGetValues(UserAgentHeaderName, out var values))
        {
            var keptValues = values.Where(v => !v.StartsWith(DefaultUserAgentPrefix, StringComparison.Ordinal)).ToList();
            request.Headers.Remove(UserAgentHeaderName);
            if (keptValues.Count > 0)
            {
                request.Headers.TryAddWithoutValidation(UserAgentHeaderName, keptValues);
            }
        }

        return base.SendAsync(request, cancellationToken);
    }
}
