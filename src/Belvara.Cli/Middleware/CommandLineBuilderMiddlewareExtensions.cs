/*
 * Registers a middleware type with a System.CommandLine builder so that an instance is resolved
 * from the app's services each time a command is invoked, rather than when the builder is built.
 */
using System.CommandLine.Builder;
using System.CommandLine.Invocation;
using Belvara.Cli.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Cli.Middleware;

public static class CommandLineBuilderMiddlewareExtensions
{
	public static CommandLineBuilder AddMiddleware<T>(
		this CommandLineBuilder builder,
		MiddlewareOrder order = MiddlewareOrder.Default)
		where T : ICliMiddleware
	{
		// Resolved from the app service provider, so whether each invocation gets a fresh instance
		// depends on how the type is registered.
		builder.AddMiddleware(
			(ctx, next) => ctx.BindingContext.GetRequiredAppService<T>().Invoke(ctx, next),
			order);

		return builder;
	}

	public static CommandLineBuilder AddScopedMiddleware<T>(
		this CommandLineBuilder builder,
		MiddlewareOrder order = MiddlewareOrder.Default)
		where T : ICliMiddleware
	{
		builder.AddMiddleware(
			async (ctx, next) =>
			{
				// A new async scope is created per invocation and disposed only after the whole
				// remaining pipeline, including the command, completes, so scoped dependencies
				// stay alive for the command.
				await using var scope = ctx.BindingContext.GetAppServices().CreateAsyncScope();

				await scope.ServiceProvider.GetRequiredService<T>().Invoke(ctx, next);
			},
			order);

		return builder;
	}
}
