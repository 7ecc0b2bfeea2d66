/*
 * Derives an operation's status and duration from invoker messages after the base class records
 * them. Headers set the status from the HTTP status, the response message sets the duration, and
 * error details create or extend the status.
 */
using Belvara.Core.Api.Invoker.State;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Invoker;

public class RestInvokerState : OperationInvokerState
{
    public override void AddInvokerMessage(InvokerMessage invokerMessage)
    {
        base.AddInvokerMessage(invokerMessage);

        switch (invokerMessage)
        {
            case RestResponseHeaders restResponseHeaders:
                OperationStatus = new OperationStatus
                {
                    Code = restResponseHeaders.Status.StatusCode,
                    Success = restResponseHeaders.Status.Ok,
                    StatusName = restResponseHeaders.Status.StatusName,
                    DetailMessage = restResponseHeaders.Status.ReasonPhrase,
                };
                break;
            case RestResponseMessage restResponseMessage:
                Duration = TimeSpan.FromMilliseconds(restResponseMessage.DurationMillis);
                break;
            case RestErrorDetailsMessage restErrorDetailsMessage:
                // An existing HTTP status is kept. Only when no headers arrived is a failed status
                // with code 0 created.
                OperationStatus ??= new OperationStatus
                {
                    Code = 0,
                    Success = false,
                    StatusName = restErrorDetailsMessage.Message,
                    DetailMessage = null,
                };
                // Each error message is appended on a new line. A fresh status starts from a null
                // DetailMessage, so for "timeout" the result is a newline followed by "timeout".
                OperationStatus.DetailMessage += $"{Environment.NewLine}{restErrorDetailsMessage.Message}";
                break;
        }
    }
}
