/*
 * Each loader names the response content type it handles and asynchronously gives formatted text
 * read from a location, or null.
 */
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Operations.ResponseLoader;

public interface IFormattedResponseLoader
{
    RestResponseContentType ContentType { get; }

    Task<string?> LoadFormattedResponse(string location);
}
