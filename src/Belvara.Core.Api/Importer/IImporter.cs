using System.Collections.Generic;
using System.Threading.Tasks;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Api.Importer;

/// <summary>
/// Base importer metadata, untyped so that the host can list importers.
/// </summary>
public interface IImporter
{
    /// <summary>
    /// Used as the adapter key, so it should be unique.
    /// </summary>
    string Name { get; }
    
    string InvokerName { get; }
    
    /// <summary>
    /// In case different cache types are needed, this value can be used to differentiate them.
    /// </summary>
    /// <remarks>If this value is null, the <see cref="InvokerName" /> will be used as cache type.</remarks>
    string? CacheType => null;
    
    /// <summary>
    /// When the import of the importer should be enforced before starting an invocation. <br/>
    /// Default false as some importers can run indefinitely (e.g. being connected to a grpc-refelection API). The
    /// operation/folder imports having themselves control over the import, this will enforce it in the background,
    /// independent of an operation. Some importers might just consume a Local file, which does not need to be enforced.
    /// If the cache is not up to date it triggers a new import in the background. The operation will fail reflecting this import in
    /// case any cache is missing. Update within the next reload.
    /// </summary>
    bool IsRequiredForInvocation => false;
}

public interface IImporter<TOptions, TOperationDetails, TRequest> : IImporter
    where TOptions : new()
    where TOperationDetails : new()
    where TRequest : new()
{
    /// <summary>
    /// allowCache lets the importer reuse cached data instead of importing again.
    /// </summary>
    Task Import(IImportStream<TOptions> importStream, bool allowCache);

    Task<bool> IsCacheUpToDate(IImportStream<TOptions> importStream);

    /// <summary>
    /// Yields the path and id of each operation the source has but the existing set lacks.
    /// </summary>
    IEnumerable<(string OperationPath, string ImportId)> BuildMissingOperations(
        IImportStream<TOptions> importStream,
        IEnumerable<IOperationWithDetail<TOperationDetails, TRequest>> existingOperations);
    
    /// <summary>
    /// Yields existing operations that the import stream does not provide.
    /// </summary>
    IEnumerable<IOperation> GetUnimportedOperations(
        IImportStream<TOptions> importStream,
        IEnumerable<IOperationWithDetail<TOperationDetails, TRequest>> existingOperations);
}
