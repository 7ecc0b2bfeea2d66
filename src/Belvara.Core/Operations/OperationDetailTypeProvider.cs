/*
 * Looks up the adapter registered for an invoker name and reports the operation detail and request
 * types it declares. They are returned either as a pair or closed into OperationWithDetail<,>,
 * which OperationFactory instantiates.
 */
using Belvara.Core.Api.Invoker;
using Belvara.Data.Models;
using Belvara.Data.Utils;
using Belvara.Infra.Adapters;

namespace Belvara.Core.Operations;

public class OperationDetailTypeProvider : IOperationDetailTypeProvider
{
    private readonly AdapterProvider<string, IOperationInvokerFactoryAdapter> _operationFactoryAdapter;

    public OperationDetailTypeProvider(AdapterProvider<string, IOperationInvokerFactoryAdapter> operationFactoryAdapter)
    {
        _operationFactoryAdapter = operationFactoryAdapter;
    }

    public Type GetOperationWithDetailsType(string invokerName)
    {
        var adapter = _operationFactoryAdapter.GetRequiredAdapter(invokerName);
        // Example: details type D and request type R give OperationWithDetail<D, R>.
        return typeof(OperationWithDetail<,>).MakeGenericType(adapter.OperationDetailsType, adapter.RequestType);
    }

    public (Type DetailType, Type RequestType) GetOperationTypes(string invokerName)
    {
        var adapter = _operationFactoryAdapter.GetRequiredAdapter(invokerName);
        return (adapter.OperationDetailsType, adapter.RequestType);
    }
}
