/*
 * Carries the method identifier and an optional import stream id for a computed-details lookup.
 */
namespace Belvara.Grpc.UI.Models;

public class GetComputedDetailsModel
{
    public string MethodFqn { get; set; } = string.Empty;

    public Guid? ImportStreamId { get; set; }
}
