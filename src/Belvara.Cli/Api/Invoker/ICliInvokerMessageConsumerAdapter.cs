using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Cli.Api.Invoker;

/// <summary>
/// Untyped wrapper over a message consumer, keyed by the name of the message type it consumes.
/// </summary>
public interface ICliInvokerMessageConsumerAdapter : IAdapter<string>
{
    void Consume(InvokerMessage message);
}
