/*
 * Initializes the app as the command-line kind before passing control on, so later middleware and
 * the command handler run against an initialized app; if initialization throws, the pipeline
 * stops.
 */
using System;
using System.CommandLine.Invocation;
using System.Threading.Tasks;
using Belvara.Core;
using Belvara.Core.Models;

namespace Belvara.Cli.Middleware;

public class AppInitializerCliMiddleware : ICliMiddleware
{
	private readonly AppInitializer _appInitializer;

	public AppInitializerCliMiddleware(AppInitializer appInitializer)
	{
		_appInitializer = appInitializer;
	}

	public async Task Invoke(InvocationContext ctx, Func<InvocationContext, Task> next)
	{
		await _appInitializer.Initialize(AppKind.Cli);

		await next(ctx);
	}
}
