/*
 * Creates a new RestInvokerTracer for each operation under the invoker name rest, and every tracer
 * shares the same static event table.
 */
using Belvara.Core.Api.Tracing;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Tracing;

public class RestInvokerTracerFactory : IInvokerTracerFactory<RestInvokerTracer, RestOperationDetail, RestRequest>
{
    public string Name => "rest";

    public RestInvokerTracer NewInvokerTracer(IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        return new RestInvokerTracer();
    }
}
