/*
 * Runs single operations from the .krop files that the given paths or globs match, resolved
 * against the active project's directory, one after another. It reports itself to observers as not
 * being a collection run. For each path it checks for cancellation, then hands the path and its
 * project-relative display form to the base class's InvokeOperation.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using Belvara.Cli.Api.Exceptions;
using Belvara.Common;
using Belvara.Core.Invoker;
using Belvara.Core.Projects;
using Belvara.Data.Api.Extensions;

namespace Belvara.Cli.Invoker;

public class CliOperationInvoker : CliInvoker<IReadOnlyCollection<string>>
{
	private readonly ProjectAccessor _projectAccessor;
	private readonly OperationPathResolver _operationPathResolver;

	public CliOperationInvoker(
		IConsole console,
		CliOperationObserverBag cliOperationObserverBag,
		InvokerScopeFactory invokerScopeFactory,
		InvocationContext context,
		ProjectAccessor projectAccessor,
		OperationPathResolver operationPathResolver)
		: base(console, cliOperationObserverBag, invokerScopeFactory, context)
	{
		this._projectAccessor = projectAccessor;
		this._operationPathResolver = operationPathResolver;
	}

	protected override bool IsCollection => false;

	protected override async Task ResolveOperationPathsAndInvoke(IReadOnlyCollection<string> operationPathGlobs, bool disableScripts, CancellationToken cancellationToken)
	{
		// This needs an active project, since its directory is the base for resolving. Operations
		// run in the order the resolver returns them.
		var operationPaths = this._operationPathResolver.Resolve(operationPathGlobs, this._projectAccessor.ActiveProject.GetDirectoryName(), ".krop");
		foreach (var operationPath in operationPaths)
		{
			// Cancellation is checked only between operations, so one already running is not
			// stopped here. The remaining operations are skipped by throwing a BelvaraCliException
			// with ExitCodes.Cancelled.
			if (cancellationToken.IsCancellationRequested)
			{
				throw new BelvaraCliException("Cancelled", ExitCodes.Cancelled, false);
			}

			// Observers see the path relative to the project, while the invoker gets the resolved
			// path.
			await this.InvokeOperation(operationPath, this._projectAccessor.ActiveProject.ToRelPath(operationPath), disableScripts, cancellationToken);
		}
	}
}
