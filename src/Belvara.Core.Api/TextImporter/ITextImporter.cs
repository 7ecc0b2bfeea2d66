using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.TextImporter;


/// <summary>
/// This is a adapter based interface, to support providing adapters in plugins. This makes it possible
/// to import specific adapters that are available in the current app version if a plugin was more recently updated.
/// </summary>
public interface ITextImporterAdapter : IAdapter<string>
{
    /// <summary>
    /// Checks if the given text can be converted to an operation.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <returns>true when it is possible.</returns>
    bool CanCreateOperation(string text);

    /// <summary>
    /// Creates an operation with details from the given <paramref name="text"/>.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <returns>An operation.</returns>
    IOperationWithDetail CreateOperation(string text);
}

/// <summary>
/// Add functionality to import text from the clipboard as an operation.
/// </summary>
public interface ITextImporter<TOperationDetails, TRequest>
    where TOperationDetails : new()
    where TRequest : new()
{
    /// <summary>
    /// The friendly name of the import source (e.g. "cURL").
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Checks if the given text can be converted to an operation.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <returns>true when it is possible.</returns>
    bool CanCreateOperation(string text);

    /// <summary>
    /// Creates an operation with details from the given <paramref name="text"/>.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <returns>An operation.</returns>
    IOperationWithDetail<TOperationDetails, TRequest> CreateOperation(string text);
}
