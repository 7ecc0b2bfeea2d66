/*
 * Lets an invoker contribute script API descriptors for an operation. The untyped interface takes
 * its adapter Key from InvokerName; the generic one implements the untyped GetOperationScriptApi
 * by casting the operation to its detail and request types, so implementers write only the typed
 * overload. A wrong operation type throws InvalidCastException.
 */
using System.Collections.Generic;
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.Scripting;

public interface IScriptApiProvider : IAdapter<string>
{
    string IAdapter<string>.Key => InvokerName;

    string InvokerName { get; }

    IEnumerable<IScriptApiDescriptor> GetOperationScriptApi(IOperationWithDetail operation);
}

public interface IScriptApiProvider<TOperationDetails, TRequest>
    : IScriptApiProvider
    where TOperationDetails : new()
    where TRequest : new()
{
    IEnumerable<IScriptApiDescriptor> IScriptApiProvider.GetOperationScriptApi(IOperationWithDetail operation)
    {
        return GetOperationScriptApi((IOperationWithDetail<TOperationDetails, TRequest>)operation);
    }

    IEnumerable<IScriptApiDescriptor> GetOperationScriptApi(IOperationWithDetail<TOperationDetails, TRequest> operation);
}
