/*
 * Turns Negotiate authentication failures into HttpRequestException while keeping the original
 * exception as the inner one.
 */
namespace Belvara.Common.Http;

public class GssApiRethrowHttpHandler(HttpMessageHandler innerHandler) : DelegatingHandler(innerHandler)
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        try
        {
            return await base.SendAsync(request, cancellationToken);
        }
        catch (Exception ex) when (FindGssApiException(ex) is { } gssEx)
        {
            throw new HttpRequestException("Negotiate authentication failed: " + gssEx.Message, ex);
        }
    }

    private static Exception? FindGssApiException(Exception? ex)
    {
        for (; ex != null; ex = ex.InnerException)
        {
            // Matches on the type name anywhere in the inner exception chain, from the outermost
            // inward, and returns the first match.
            if (ex.GetType().Name.Contains("GssApi", StringComparison.Ordinal))
            {
                return ex;
            }
        }

        return null;
    }
}
