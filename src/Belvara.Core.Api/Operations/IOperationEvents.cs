/*
 * Callback taking the changed operation and whether the change was external.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Core.Api.Operations;

public interface IOperationEvents
{
    void OnOperationChanged(IOperation op, bool external);
}
