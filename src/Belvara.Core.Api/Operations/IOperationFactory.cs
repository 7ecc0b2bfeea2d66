/*
 * Creates a typed operation for an invoker name, optionally tied to an import stream id.
 */
using System;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Api.Operations;

public interface IOperationFactory<TDetail, TRequest>
    where TDetail : new()
    where TRequest : new()
{
    IOperationWithDetail<TDetail, TRequest> Create(string invokerName, Guid? importStreamId);
}
