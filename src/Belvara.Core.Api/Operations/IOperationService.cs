using Belvara.Data.Api.Models;

namespace Belvara.Core.Api.Operations;

/// <summary>
/// This is mainly invoked from the main window that handles the loading and saving operations in general.
/// </summary>
public interface IOperationService
{
    /// <summary>
    /// Stores the given <paramref name="operation"/>.
    /// This will save the operation based on the operation's file path (<see cref="IOperation.Path"/>).
    /// </summary>
    /// <param name="operation">The operation to store.</param>
    Task StoreOperation(IOperationWithDetail operation);

    /// <summary>
    /// Loads the given operation from it's path and returns an <see cref="IOperationWithDetail"/> for it.
    /// When the operation failed loading or is not supported, it will return null.
    /// </summary>
    /// <param name="operationPath">The path to the already saved operation file.</param>
    /// <returns>A populated operation with details for the given <paramref name="operationPath"/>, or null.</returns>
    Task<IOperationWithDetail?> LoadOperationWithDetails(string operationPath);

    /// <summary>
    /// Creates a new request by either using the last request that got
    /// cached for the given <see cref="IOperation.Path"/> or the given operation's request.
    /// </summary>
    /// <param name="operation">The operation from which the request/request cache entry is taken.</param>
    /// <returns>An existing or new request to use.</returns>
    object GetNewRequest(IOperationWithDetail operation);
}
