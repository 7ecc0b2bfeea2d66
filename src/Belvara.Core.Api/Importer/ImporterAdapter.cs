/*
 * Bridges a typed IImporter to IImporterAdapter: Key comes from the importer's Name, and
 * InvokerName and IsRequiredForInvocation pass straight through. Each method downcasts the stream
 * to IImportStream<TOptions> and, for the two operation queries, casts the existing operations
 * with LINQ Cast before calling the typed importer. A stream of another type throws
 * InvalidCastException at once, while a wrong operation type throws only when the importer
 * enumerates the sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.Importer;

public class ImporterAdapter<TOptions, TOperationDetails, TRequest>(IImporter<TOptions, TOperationDetails, TRequest> importer) : IImporterAdapter
    where TOptions : new()
    where TOperationDetails : new()
    where TRequest : new()
{
    public Type OptionsType => typeof(TOptions);

    public string Key => importer.Name;

    public string InvokerName => importer.InvokerName;
    
    public bool IsRequiredForInvocation => importer.IsRequiredForInvocation;

    public Task Import(IImportStream importStream, bool allowCache)
    {
        return importer.Import((IImportStream<TOptions>)importStream, allowCache);
    }

    public Task<bool> IsCacheUpToDate(IImportStream importStream)
    {
        return importer.IsCacheUpToDate((IImportStream<TOptions>)importStream);
    }

    public IEnumerable<(string OperationPath, string ImportId)> BuildMissingOperations(IImportStream importStream,
        IEnumerable<IOperationWithDetail> existingOperations)
    {
        return importer.BuildMissingOperations((IImportStream<TOptions>)importStream,
            existingOperations.Cast<IOperationWithDetail<TOperationDetails, TRequest>>());
    }

    public IEnumerable<IOperation> GetUnimportedOperations(IImportStream importStream,
        IEnumerable<IOperationWithDetail> existingOperations)
    {
        return importer.GetUnimportedOperations((IImportStream<TOptions>)importStream,
            existingOperations.Cast<IOperationWithDetail<TOperationDetails, TRequest>>());
    }
}
