/*
 * Exposes a text importer as ITextImporterAdapter keyed by its Name, passing CanCreateOperation
 * and CreateOperation through unchanged; no casts are needed, since the input is a plain string.
 */
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.TextImporter;

public class TextImporterAdapter<T, TOperationDetail, TRequest>(T importer)
    : ITextImporterAdapter
    where T : ITextImporter<TOperationDetail, TRequest>
    where TOperationDetail : new()
    where TRequest : new()
{
    public string Key => importer.Name;

    public bool CanCreateOperation(string text)
    {
        return importer.CanCreateOperation(text);
    }

    public IOperationWithDetail CreateOperation(string text)
    {
        return importer.CreateOperation(text);
    }
}
