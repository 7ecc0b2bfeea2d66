/*
 * Creates new operation objects for an invoker name. The type provider supplies the closed
 * OperationWithDetail type from that invoker's adapter, and that type is instantiated. The invoker
 * name and optional import stream id are then set on the result.
 */
using Belvara.Core.Api.Operations;
using Belvara.Data.Api.Models;
using Belvara.Data.Models;
using Belvara.Data.Utils;
using Belvara.Common.Extensions;

namespace Belvara.Core.Operations;

public class OperationFactory<TDetails, TRequest> : IOperationFactory<TDetails, TRequest>
    where TDetails : new()
    where TRequest : new()
{
    private readonly IOperationDetailTypeProvider _operationDetailTypeProvider;

    public OperationFactory(IOperationDetailTypeProvider operationDetailTypeProvider)
    {
        _operationDetailTypeProvider = operationDetailTypeProvider;
    }

    public IOperationWithDetail<TDetails, TRequest> Create(string invokerName, Guid? importStreamId)
    {
        // The concrete type is chosen by invokerName, not by TDetails and TRequest; the result is
        // used through IOperationWithDetail<TDetails, TRequest>.
        var operation = _operationDetailTypeProvider.GetOperationWithDetailsType(invokerName).NewInstance<IOperationWithDetail<TDetails, TRequest>>();
        operation.InvokerName = invokerName;
        operation.ImportStreamId = importStreamId;
        return operation;
    }
}
