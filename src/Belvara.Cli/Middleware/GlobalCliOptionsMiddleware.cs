/*
 * Copies the project path and verbose flag from the parse result into the shared GlobalCliOptions
 * service and marks it initialized before the rest of the pipeline runs.
 */
using System;
using System.CommandLine.Invocation;
using System.Threading.Tasks;
using Belvara.Cli.Extensions;

namespace Belvara.Cli.Middleware;

public class GlobalCliOptionsMiddleware : ICliMiddleware
{
	private readonly GlobalCliOptionConfigs _configs;

	public GlobalCliOptionsMiddleware(GlobalCliOptionConfigs configs)
	{
		_configs = configs;
	}

	public Task Invoke(InvocationContext ctx, Func<InvocationContext, Task> next)
	{
		var options = ctx.BindingContext.GetRequiredAppService<GlobalCliOptions>();

		options.ProjectPath = ctx.ParseResult.GetValueForOption(_configs.ProjectOption);
		options.Verbose = ctx.ParseResult.GetValueForOption(_configs.VerboseOption);
		// VerboseTerminalFactory calls EnsureInitialized before reading Verbose, so this
		// middleware has to run before anything creates a verbose terminal.
		options.SetInitialized();

		return next(ctx);
	}
}
