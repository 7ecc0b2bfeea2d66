/*
 * Keeps a table of collection invoker scopes keyed by fresh GUIDs, so a caller creates a scope
 * once and then runs or cancels it by that id. CreateInvoker builds the scope through the factory
 * and forwards its message and state events to the client service, tagged with the id. Run and
 * Cancel both go through WithInvokerScope, which only logs a warning for an unknown id. Afterwards
 * they remove and dispose the scope, and WithInvokerScope does the same when the action throws.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvara.Core.Invoker;
using Belvara.UI.ClientServices;
using Belvara.UI.Models.Operations;
using Microsoft.Extensions.Logging;

namespace Belvara.UI.Invoker;

public class CollectionInvokerUiService
{
    private readonly ILogger<CollectionInvokerUiService> _logger;
    private readonly InvokerScopeFactory _invokerScopeFactory;
    private readonly IOperationCollectionInvokerClientService _collectionInvokerClientService;

    /// <summary>
    /// An entry lives from CreateInvoker until CleanInvokerScope removes it after Run, Cancel or a
    /// failed action.
    /// </summary>
    private readonly Dictionary<Guid, CollectionInvokerScope> _invokerScopes = new();

    public CollectionInvokerUiService(ILogger<CollectionInvokerUiService> logger, InvokerScopeFactory invokerScopeFactory, IOperationCollectionInvokerClientService collectionInvokerClientService)
    {
        _logger = logger;
        _invokerScopeFactory = invokerScopeFactory;
        _collectionInvokerClientService = collectionInvokerClientService;
    }


    public Guid CreateInvoker(OperationCollectionCreateInvokerRequest request)
    {
        var invokerId = Guid.NewGuid();
        var invokerScope = _invokerScopeFactory.CreateOperationCollectionInvokerScope(request.Path, request.IsTemporaryDirectoryCollection);
        _invokerScopes.Add(invokerId, invokerScope);

        // Both handlers capture invokerId, so every event reaching the client carries the id this
        // method returns.
        invokerScope.OperationMessageReceived += (_, e) =>
            _collectionInvokerClientService.OnInvokerMessage(new OperationCollectionOperationInvokerMessage
            {
                InvokerId = invokerId,
                OperationIndex = e.OperationIndex,
                InvokerMessage = e.Message,
                OperationPath = e.OperationPath,
            });

        invokerScope.OperationStateChanged += (_, e) =>
            _collectionInvokerClientService.OnInvokerStateChange(new OperationCollectionOperationStateChangeEvent
            {
                InvokerId = invokerId,
                OperationIndex = e.OperationIndex,
                OperationPath = e.OperationPath,
                State = e.State,
            });

        return invokerId;
    }


    public async Task Run(Guid invokerId)
    {
        await WithInvokerScope(invokerId, async (CollectionInvokerScope invokerScope) =>
        {
            await invokerScope.Initialize();
            await invokerScope.Run();
        });
        // This line is reached only when the action completed or the id was unknown; on an
        // exception the catch in WithInvokerScope has already cleaned up and the rethrow skips it.
        await CleanInvokerScope(invokerId);
    }

    public async Task Cancel(Guid invokerId)
    {
        await WithInvokerScope(invokerId, invokerScope => invokerScope.Cancel());
        await CleanInvokerScope(invokerId);
    }

    private async Task WithInvokerScope(Guid invokerId, Func<CollectionInvokerScope, Task> func)
    {
        if (!_invokerScopes.TryGetValue(invokerId, out var invokerScope))
        {
            _logger.LogWarning("Could not find collection invoker scope");
            return;
        }

        try
        {
            await func(invokerScope);
        }
        catch
        {
            // Cleanup runs before the rethrow so a failing Initialize, Run or Cancel still
            // disposes the scope and frees the id.
            await CleanInvokerScope(invokerId);
            throw;
        }
    }

    private async Task CleanInvokerScope(Guid invokerId)
    {
        // Remove followed by dispose makes a second cleanup for the same id a no-op, because
        // Remove then returns false.
        if (_invokerScopes.Remove(invokerId, out var invokerScope))
        {
            await invokerScope.DisposeAsync();
        }
    }
}
