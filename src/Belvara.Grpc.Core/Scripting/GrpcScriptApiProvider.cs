/*
 * Exposes the gRPC script API to scripts and describes the type of their response messages. The
 * provider yields a single reflection-based descriptor of GrpcOperationScriptApi bound to the
 * current operation. The attribute receives that operation as state and resolves it to the output
 * message type of its proto method.
 */
namespace Belvara.Grpc.Core.Scripting;

using System;
using System.Collections.Generic;
using Belvara.Core.Api.Scripting;
using Belvara.Core.Api.Typings;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Core.Importer;
using Belvara.Grpc.Core.Typings;
using Belvara.Grpc.Data.Models;
using Microsoft.Extensions.DependencyInjection;

public class GrpcScriptApiProvider : IScriptApiProvider<GrpcOperationDetail, GrpcRequest>
{
    private readonly IServiceProvider _serviceProvider;

    public GrpcScriptApiProvider(IServiceProvider serviceProvider)
    {
        this._serviceProvider = serviceProvider;
    }

    public string InvokerName => "grpc";

    public IEnumerable<IScriptApiDescriptor> GetOperationScriptApi(IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation)
    {
        yield return new ReflectionScriptApiDescriptor(typeof(GrpcOperationScriptApi), this._serviceProvider, operation);
    }
}

[AttributeUsage(AttributeTargets.Property)]
internal sealed class GrpcScriptingResponseDescriptorAttribute : TypeDescriptorOverrideAttribute
{
    public override ITypeDescriptor? GetTypeDescriptor(IServiceProvider sp, object state)
    {
        if (state == null)
        {
            return null;
        }

        // The state is cast directly, so any non-null state of another type throws
        // InvalidCastException.
        var operation = (IOperationWithDetail<GrpcOperationDetail, GrpcRequest>)state;

        if (!sp.GetRequiredService<ProtoRegistryAccessor>().TryFindMethod(operation.Details.MethodFqn,
                operation.ImportStreamId, out var methodDescriptor))
        {
            // A method absent from the registry for this import stream yields no descriptor rather
            // than an error.
            return null;
        }

        return new MessageTypeDescriptor(methodDescriptor.OutputType, false, sp, state);
    }
}
