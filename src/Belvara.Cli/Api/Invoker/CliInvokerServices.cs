using Belvara.Common.Extensions;
using Belvara.Data.Api.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Cli.Api.Invoker;

public static class CliInvokerServices
{
    /// <summary>
    /// The observer is resolved as itself and as an observer from the same scoped instance, so a
    /// command that enables it and the observer bag see the same object.
    /// </summary>
    public static IServiceCollection AddCliOperationInvokerObserver<T>(this IServiceCollection services)
        where T : class, ICliOperationInvokerObserver
    {
        return services
            .AddScoped<T>()
            .AddForwardRefScoped<ICliOperationInvokerObserver, T>();
    }

    /// <summary>
    /// One consumer per message type: the adapters are keyed by the message type's name.
    /// </summary>
    public static IServiceCollection AddCliInvokerMessageConsumer<TConsumer, TMessage>(this IServiceCollection services)
        where TConsumer : class, ICliInvokerMessageConsumer<TMessage>
        where TMessage : InvokerMessage
    {
        return services
            .AddScoped<TConsumer>()
            .AddForwardRefScoped<ICliInvokerMessageConsumerAdapter, CliInvokerMessageConsumerAdapter<TConsumer, TMessage>>();
    }
}
