/*
 * Supplies the script API for REST operations under the invoker name rest. For each operation it
 * yields a single reflection-based descriptor over RestOperationScriptApi, built with the service
 * provider and that operation.
 */
using Belvara.Core.Api.Scripting;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Scripting;

public class RestScriptApiProvider : IScriptApiProvider<RestOperationDetail, RestRequest>
{
    private readonly IServiceProvider _serviceProvider;

    public RestScriptApiProvider(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public string InvokerName => "rest";

    public IEnumerable<IScriptApiDescriptor> GetOperationScriptApi(IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        yield return new ReflectionScriptApiDescriptor(typeof(RestOperationScriptApi), _serviceProvider, operation);
    }
}
