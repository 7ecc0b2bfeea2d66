/*
 * Arguments that GetComputedDetails forwards to the computed-details loader; ImportStreamId may be
 * null.
 */
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.UI.Models;

public class GetComputedDetailsModel
{
    public string ImportedOperationId { get; set; } = null!;
    public RestRequestContentType RequestContentType { get; set; }
    public Guid? ImportStreamId { get; set; }
}
