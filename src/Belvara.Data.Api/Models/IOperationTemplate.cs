/*
 * A template with a string id, a details object and a source import stream id.
 */
namespace Belvara.Data.Api.Models;

public interface IOperationTemplate
{
    string Id { get; }
    object Details { get; }
    Guid ImportStreamId { get; }
}
