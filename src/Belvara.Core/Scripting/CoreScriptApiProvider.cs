/*
 * Supplies core's script API for an operation under the core invoker name. Each call yields one
 * reflection-based descriptor over OperationScriptApi, bound to the service provider and the
 * operation.
 */
using System;
using System.Collections.Generic;
using Belvara.Core.Api.Scripting;
using Belvara.Data.Api.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.Scripting
{
    public partial class CoreScriptApiProvider : IScriptApiProvider
    {
        public CoreScriptApiProvider(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public string InvokerName => BelvaraCoreConstants.InvokerName;

        public IEnumerable<IScriptApiDescriptor> GetOperationScriptApi(IOperationWithDetail operation)
        {
            // This is an iterator, so a new descriptor is created each time the result is
            // enumerated.
            yield return new ReflectionScriptApiDescriptor(typeof(OperationScriptApi), _serviceProvider, operation);
        }
    }
}
