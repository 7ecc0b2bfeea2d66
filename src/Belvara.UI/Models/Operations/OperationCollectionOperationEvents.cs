using Belvara.Core.Api.Invoker.State;
using System.Diagnostics.CodeAnalysis;

namespace Belvara.UI.Models.Operations;

/// <summary>
/// Shared fields of events about one operation run inside a collection; all are required, so an
/// event cannot be built without them.
/// </summary>
public abstract class OperationCollectionOperationBaseEvent
{
  /// <summary>
  /// The invoker id of this operation collection.
  /// </summary>
  public required Guid InvokerId { get; set; }

  /// <summary>
  /// The operation index inside this collection.
  /// </summary>
  public required int OperationIndex { get; set; }

  /// <summary>
  /// The full path of the operation.
  /// </summary>
  public required string OperationPath { get; set; } = string.Empty;
}

/// <summary>
/// Sent when one operation of a running collection changes invocation state.
/// </summary>
[SuppressMessage("ReSharper", "NotAccessedPositionalProperty.Global", Justification = "This is a backend/frontend contract")]
public class OperationCollectionOperationStateChangeEvent : OperationCollectionOperationBaseEvent
{
  /// <summary>
  /// The new operation invocation state.
  /// </summary>
  public required OperationInvocationState State { get; set; }
}

/// <summary>
/// Forwards an invoker message of one collection operation to the front end, tagged with its index
/// and path.
/// </summary>
[SuppressMessage("ReSharper", "NotAccessedPositionalProperty.Global", Justification = "This is a backend/frontend contract")]
public class OperationCollectionOperationInvokerMessage : OperationCollectionOperationBaseEvent
{
  /// <summary>
  /// The body of the message. The contract of the message is up to the backend.
  /// </summary>
  public object? InvokerMessage { get; set; }
}
