/*
 * Records the full name of the invoked command with the telemetry facade, then continues the
 * pipeline. The telemetry call is awaited first, so if it throws, the command does not run.
 */
using System;
using System.CommandLine.Invocation;
using System.Threading.Tasks;
using Belvara.Cli.Extensions;
using Belvara.Core.Telemetry;

namespace Belvara.Cli.Middleware;

public class TelemetryCliMiddleware : ICliMiddleware
{
	private readonly TelemetryServiceFacade _telemetry;

	public TelemetryCliMiddleware(
		TelemetryServiceFacade telemetry)
	{
		_telemetry = telemetry;
	}

	public async Task Invoke(InvocationContext ctx, Func<InvocationContext, Task> next)
	{
		await _telemetry.CliCommandExecuted(ctx.BindingContext.ParseResult.CommandResult.Command.FullName(true));
		await next(ctx);
	}
}
