/*
 * Client callbacks that deliver invoker messages and report an invoker failure by id.
 */
using Belvara.UI.Models.Operations;

namespace Belvara.UI.ClientServices;

public interface IInvokerClientService
{
    void OnMessage(InvokerMessage invokerMessage);

    void OnFailed(Guid invokerId);
}
