/*
 * Holds the location, target file name, content type and format, which SaveResponseToFile passes
 * in that order to the response loader; both strings default to empty.
 */
using Belvara.Rest.Core.Models;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.UI.Models;

public class SaveResponseToFileRequestModel
{
    public string Location { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public RestResponseContentType ContentType { get; set; }
    public RestResponseFormat Format { get; set; }
}
