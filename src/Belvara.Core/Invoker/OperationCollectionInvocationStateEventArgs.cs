/*
 * Event arguments for collection runs. They tag an operation's state change or message with its
 * index and path, so listeners can tell which operation of the collection raised it.
 */
using Belvara.Core.Api.Invoker;
using Belvara.Core.Api.Invoker.State;

namespace Belvara.Core.Invoker;

public class OperationCollectionInvocationStateEventArgs(
  int operationIndex,
  string operationPath,
  OperationInvocationState state) : EventArgs
{
  public OperationInvocationState State { get; } = state;
  public int OperationIndex { get; } = operationIndex;
  public string OperationPath { get; } = operationPath;
}

public class OperationCollectionOperationMessageEventArgs(
  int operationIndex,
  string operationPath,
  MessageEventArgs e) : MessageEventArgs(e.Message)
{
  public int OperationIndex { get; } = operationIndex;
  public string OperationPath { get; } = operationPath;
}
