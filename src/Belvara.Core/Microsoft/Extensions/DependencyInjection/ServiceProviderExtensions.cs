/*
 * Runs a delegate against a service resolved from a fresh dependency-injection scope, and disposes
 * the scope when the work ends. The overloads cover sync and async actions and functions, plus one
 * that passes the scope's provider itself. The error-handling variant reports exceptions from the
 * action to ExceptionEvents instead of rethrowing them. It rethrows failures outside the action
 * only after the scope is disposed.
 */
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
        // The scope is not declared with using, so that disposal at the end can run before any
        // captured exception is rethrown.
        var scope = sp.CreateAsyncScope();

        ExceptionDispatchInfo? exceptionDispatchInfo = null;

        try
        {
            var service = scope.ServiceProvider.GetRequiredService<TService>();
            var exceptionEvents = scope.ServiceProvider.GetRequiredService<ExceptionEvents>();
            // Exceptions from the action are reported and swallowed, so the returned task
            // completes normally.
            try
            {
                await action(service);
            }
            catch (Exception ex)
            {
                exceptionEvents.OnAsyncError(ex);
            }
        }
        catch (Exception ex)
        {
            // Reached when resolving a service or OnAsyncError throws; Capture keeps the original
            // stack trace for the later Throw.
            exceptionDispatchInfo = ExceptionDispatchInfo.Capture(ex);
        }

        await scope.DisposeAsync();
        exceptionDispatchInfo?.Throw();
    }

    public static void RunInNewScope<TService>(this IServiceProvider sp, Action<TService> action)
        where TService : notnull
    {
        using var scope = sp.CreateScope();
        action(scope.ServiceProvider.GetRequiredService<TService>());
    }

    public static async Task RunInNewScope<TService>(this IServiceProvider sp, Func<TService, Task> action)
        where TService : notnull
    {
        // Awaiting inside the using keeps the scope alive until the returned task finishes.
        await using var scope = sp.CreateAsyncScope();
        await action(scope.ServiceProvider.GetRequiredService<TService>());
    }

    public static TResult RunInNewScope<TService, TResult>(this IServiceProvider sp, Func<TService, TResult> func)
        where TService : notnull
    {
        using var scope = sp.CreateScope();
        return func(scope.ServiceProvider.GetRequiredService<TService>());
    }

    public static async Task<TResult> RunInNewScope<TService, TResult>(this IServiceProvider sp, Func<TService, Task<TResult>> func)
        where TService : notnull
    {
        await using var scope = sp.CreateAsyncScope();
        return await func(scope.ServiceProvider.GetRequiredService<TService>());
    }

    /// <summary>
    /// The caller can resolve several services that share this one scope.
    /// </summary>
    public static TResult RunInNewScope<TResult>(this IServiceProvider sp, Func<IServiceProvider, TResult> func)
    {
        using var scope = sp.CreateScope();
        return func(scope.ServiceProvider);
    }

    /// <summary>
    /// Same as the scoped run, for callers that only need one service for one piece of work.
    /// </summary>
    public static Task WithService<TService>(this IServiceProvider sp, Func<TService, Task> action)
        where TService : notnull
        => sp.RunInNewScope<TService>(action);
}
