// Stands in for the System.CommandLine.Hosting package (0.4.0-alpha), which the registry does not
// serve: only UseHost, which builds, starts and stops a generic host around each invocation.
using System.CommandLine.Builder;
using System.CommandLine.Invocation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace System.CommandLine.Hosting;

public static class HostingExtensions
{
    public static CommandLineBuilder UseHost(this CommandLineBuilder builder,
        Func<string[], IHostBuilder> hostBuilderFactory,
        Action<IHostBuilder>? configureHost = null) =>
        builder.AddMiddleware(async (invocation, next) =>
        {
            var hostBuilder = hostBuilderFactory(invocation.ParseResult.UnparsedTokens.ToArray());
            hostBuilder.ConfigureServices(services =>
            {
                services.AddSingleton(invocation);
                services.AddSingleton(invocation.Console);
                services.AddSingleton<IHostLifetime, InvocationLifetime>();
            });
            configureHost?.Invoke(hostBuilder);

            using var host = hostBuilder.Build();
            invocation.BindingContext.AddService(typeof(IHost), _ => host);

            await host.StartAsync();
            await next(invocation);
            await host.StopAsync();
        }, MiddlewareOrder.Default);

    /// <summary>
    /// Takes the place of the console lifetime: the invocation starts and stops the host, and
    /// System.CommandLine, not the host, handles Ctrl+C.
    /// </summary>
    private sealed class InvocationLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
