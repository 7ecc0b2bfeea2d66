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
                services.AddSingleton<IHostLifetime>(sp => new InvocationLifetime(
                    sp.GetRequiredService<IHostApplicationLifetime>(), invocation.GetCancellationToken()));
            });
            configureHost?.Invoke(hostBuilder);

            using var host = hostBuilder.Build();
            invocation.BindingContext.AddService(typeof(IHost), _ => host);

            await host.StartAsync();
            await next(invocation);
            await host.StopAsync();
        }, MiddlewareOrder.Default);

    private sealed class InvocationLifetime(IHostApplicationLifetime applicationLifetime, CancellationToken invocationToken)
        : IHostLifetime, IDisposable
    {
        private CancellationTokenRegistration _registration;

        public Task WaitForStartAsync(CancellationToken cancellationToken)
        {
            _registration = invocationToken.Register(applicationLifetime.StopApplication);
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        public void Dispose() => _registration.Dispose();
    }
}
