/*
 * Untyped importer contract keyed by string, so importers with different option, detail and
 * request types can be held together. Import, IsCacheUpToDate and both operation queries take a
 * plain IImportStream; OptionsType names the options type that stream must carry for the typed
 * importer behind it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.Importer;

public interface IImporterAdapter : IAdapter<string>
{
    Type OptionsType { get; }
    
    string InvokerName { get; }
    
    bool IsRequiredForInvocation { get; }

    Task Import(IImportStream importStream, bool allowCache);

    Task<bool> IsCacheUpToDate(IImportStream importStream);

    /// <summary>
    /// Pairs of path and id for operations that should be created.
    /// </summary>
    IEnumerable<(string OperationPath, string ImportId)> BuildMissingOperations(IImportStream importStream,
        IEnumerable<IOperationWithDetail> existingOperations);
    
    IEnumerable<IOperation> GetUnimportedOperations(IImportStream importStream,
        IEnumerable<IOperationWithDetail> existingOperations);
}
