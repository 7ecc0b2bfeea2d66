/*
 * Arguments that GetDefaultRequestContent forwards to the template provider; ImportedOperationId
 * starts as null!, so callers must set it.
 */
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.UI.Models;

public class GetDefaultRequestContentModel
{
    public string ImportedOperationId { get; set; } = null!;
    public RestRequestContentType RequestContentType { get; set; }
    public Guid? ImportStreamId { get; set; }
}
