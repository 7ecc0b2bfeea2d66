/*
 * Handles a single invoker message type, and is contravariant in that type.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Cli.Api.Invoker;

public interface ICliInvokerMessageConsumer<in T>
    where T : InvokerMessage
{
    void Consume(T message);
}
