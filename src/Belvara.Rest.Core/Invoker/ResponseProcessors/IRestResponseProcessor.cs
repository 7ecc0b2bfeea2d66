/*
 * Receives response body data one chunk at a time through Append.
 */
namespace Belvara.Rest.Core.Invoker.ResponseProcessors;

public interface IRestResponseProcessor
{
    Task Append(ReadOnlyMemory<byte> data);
}
