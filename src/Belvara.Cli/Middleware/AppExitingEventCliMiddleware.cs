/*
 * Raises the app-exiting event after the rest of the command pipeline has finished; if that
 * pipeline throws, the event is not raised.
 */
using System;
using System.CommandLine.Invocation;
using System.Threading.Tasks;
using Belvara.Core;

namespace Belvara.Cli.Middleware;

public class AppExitingEventCliMiddleware : ICliMiddleware
{
	public async Task Invoke(InvocationContext ctx, Func<InvocationContext, Task> next)
	{
		await next(ctx);

		AppEvents.OnAppExiting();
	}
}
