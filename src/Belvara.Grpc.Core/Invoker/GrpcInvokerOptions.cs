/*
 * Carries everything an invoker needs for one run. The operation, its resolved method descriptor,
 * the auth state and the cancellation token are fixed at construction, while the callbacks and
 * script APIs can be set afterwards by code in the same assembly.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf.Reflection;
using Belvara.Core.Api.Auth;
using Belvara.Core.Api.Scripting;
using Belvara.Data.Api.Models;
using Belvara.Grpc.Core.Scripting;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Invoker;

public class GrpcInvokerOptions
{
    internal GrpcInvokerOptions(
        IOperationWithDetail<GrpcOperationDetail, GrpcRequest> operation,
        MethodDescriptor methodDescriptor,
        IOperationAuthState authState,
        CancellationToken cancellationToken)
    {
        Operation = operation;
        MethodDescriptor = methodDescriptor;
        AuthState = authState;
        CancellationToken = cancellationToken;
    }

    /// <summary>
    /// Both callbacks default to no-ops, so they can be invoked even when no handler has been
    /// attached.
    /// </summary>
    public Action<InvokerMessage> OnMessage { get; internal set; } = _ => { };

    public Func<Task> OnError { get; internal set; } = () => Task.CompletedTask;

    public IOperationWithDetail<GrpcOperationDetail, GrpcRequest> Operation { get; }

    public MethodDescriptor MethodDescriptor { get; }

    /// <summary>
    /// Both script APIs stay null until assigned.
    /// </summary>
    public IInvokerScriptApi? InvokerScriptApi { get; internal set; }

    public GrpcOperationScriptApi? ScriptApi { get; internal set; }

    public IOperationAuthState AuthState { get; }

    public CancellationToken CancellationToken { get; }
}
