using System.Runtime.ExceptionServices;
using Belvara.Core.Exceptions;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceProviderExtensions
{
    public static async Task RunInNewScopeWithAsyncErrorHandling<TService>(
        this IServiceProvider sp,
        Func<TService, Task> action
    )
    {
        // Async scope lets scoped services implementing IAsyncDisposable be disposed
        // asynchronously.
        var scope = sp.CreateAsyncScope();

        ExceptionDispatchInfo? exceptionDispatchInfo = null;

        try
        {
            var service = scope.ServiceProvider.GetRequiredService<TService>();
            var exceptionEvents = scope.ServiceProvider.GetRequiredService<ExceptionEvents>();
            try
            {
                await action(service);
            }
            catch (Exception ex)
            {
                // Errors from the work are reported, not rethrown, so callers never see them.
                exceptionEvents.OnAsyncError(ex);
            }
        }
        catch (Exception ex)
        {
            exceptionDispatchInfo = ExceptionDispatchInfo.Capture(ex);
        }

        await scope.DisposeAsync();
        // Rethrow only after the scope is disposed, keeping the original stack trace; a setup
        // failure therefore never skips disposal of scoped services.
        exceptionDispatchInfo?.Throw();
    }
}
