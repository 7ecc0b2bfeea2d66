/*
 * Receives the invoker's progress callbacks: setup, then the start and the completion or failure
 * of each operation and collection, the end of all invocations, and CLI exceptions.
 */
using Belvara.Cli.Api.Exceptions;
using Belvara.Core.Api.Invoker.State;

namespace Belvara.Cli.Api.Invoker;

public interface ICliOperationInvokerObserver
{
    void Initialize(bool isCollection);
    void OperationInvocationStarting(string path);
    void OperationInvocationCompleted(OperationInvokerState state);
    void OperationInvocationFailed(string path, Exception exception);
    void CollectionInvocationStarting(string path);
    void CollectionInvocationCompleted();
    void AllInvocationsCompleted();
    void OnException(BelvaraCliException ex);
}
