/*
 * Location and content type that LoadFormattedResponse passes to the response loader.
 */
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.UI.Models;

public class LoadFormattedResponseModel
{
    public string Location { get; set; } = string.Empty;
    public RestResponseContentType ContentType { get; set; }
}
