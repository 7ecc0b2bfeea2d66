/*
 * Extends the generic invoker state so that, besides recording every message through the base
 * class, a gRPC trailers message also sets the operation status and duration.
 */
using Belvara.Core.Api.Invoker.State;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Invoker;

public class GrpcInvokerState : OperationInvokerState
{
    public override void AddInvokerMessage(InvokerMessage invokerMessage)
    {
        base.AddInvokerMessage(invokerMessage);

        // Only trailers carry the final status, so headers and response messages leave
        // OperationStatus and Duration unchanged.
        if (invokerMessage is GrpcResponseTrailers trailers)
        {
            OperationStatus = new OperationStatus
            {
                Code = trailers.Status.StatusCode,
                Success = trailers.Status.Ok,
                StatusName = trailers.Status.StatusName,
                DetailMessage = trailers.Status.Detail
            };

            Duration = trailers.Duration;
        }
    }
}
