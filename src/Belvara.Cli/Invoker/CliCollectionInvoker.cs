/*
 * Runs the operations of each operation collection matched by a set of path globs, one after
 * another, against the active project. The globs are resolved against the project directory, with
 * ".krcol" passed to the resolver. Each matched collection is loaded, and each of its operations
 * is handed as an absolute path to the inherited InvokeOperation. The observer bag gets a start
 * and a completion call around each collection, which brackets the per-operation notifications in
 * between.
 */
using System.Collections.Generic;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belvara.Core.Invoker;
using Belvara.Core.Operations;
using Belvara.Core.Projects;
using Belvara.Cli.Api.Exceptions;
using Belvara.Cli.Api.Invoker;
using Belvara.Common;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Models;

namespace Belvara.Cli.Invoker;

public class CliCollectionInvoker : CliInvoker<IReadOnlyCollection<string>>
{
	private readonly CliOperationObserverBag _cliOperationObserverBag;
	private readonly ProjectAccessor _projectAccessor;
	private readonly OperationCollectionService _operationCollectionService;
	private readonly OperationPathResolver _operationPathResolver;

	public CliCollectionInvoker(
		IConsole console,
		CliOperationObserverBag cliOperationObserverBag,
		InvokerScopeFactory invokerScopeFactory,

		InvocationContext context,
		ProjectAccessor projectAccessor,
		OperationCollectionService operationCollectionService,
		OperationPathResolver operationPathResolver)
		: base(console, cliOperationObserverBag, invokerScopeFactory, context)
	{
		_projectAccessor = projectAccessor;
		_operationCollectionService = operationCollectionService;
		_operationPathResolver = operationPathResolver;
		_cliOperationObserverBag = cliOperationObserverBag;
	}

	protected override bool IsCollection => true;

	protected override async Task ResolveOperationPathsAndInvoke(IReadOnlyCollection<string> collectionPathGlobs, bool disableScripts, CancellationToken cancellationToken)
	{
		// The resolved paths are collected into a list up front, so the glob search finishes
		// before the first collection is loaded or run.
		var operationCollections = _operationPathResolver
			.Resolve(collectionPathGlobs, _projectAccessor.ActiveProject.GetDirectoryName(), ".krcol")
			.ToList();

		foreach (var collectionPath in operationCollections)
		{
			var absolutePath = _projectAccessor.ActiveProject.ToAbsPath(collectionPath);

			OperationCollectionWithDetails collection;
			try
			{
				collection = await _operationCollectionService.Load(absolutePath);
			}
			catch (FileNotFoundException)
			{
				// A missing collection file ends the whole run with the CollectionWithGlobNotFound
				// exit code. Collections already run stay run, and later ones are not attempted.
				throw new BelvaraCliException($"Could not find collection at {absolutePath}", ExitCodes.CollectionWithGlobNotFound);
			}

			// The collection path is reported relative to the project, converted back from the
			// absolute path used for loading.
			_cliOperationObserverBag.CollectionInvocationStarting(_projectAccessor.ActiveProject.ToRelPath(absolutePath));

			// The projection is lazy, so each operation path is made absolute through the
			// collection only when the loop reaches it.
			var operations = collection.Operations
				.Select(o => collection.ToAbsPath(o));

			foreach (var operation in operations)
			{
				// Cancellation is checked only between operations; an operation already running
				// gets the token itself.
				if (cancellationToken.IsCancellationRequested)
				{
					throw new BelvaraCliException("Cancelled", ExitCodes.ProcessCancelled);
				}

				await InvokeOperation(operation, _projectAccessor.ActiveProject.ToRelPath(operation), disableScripts, cancellationToken);
			}

			// Reached only if every operation returned without throwing, so an exception skips the
			// completion notification.
			_cliOperationObserverBag.CollectionInvocationCompleted();
		}
	}
}
