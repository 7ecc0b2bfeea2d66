/*
 * Contract for an importer that reads a file with a given extension into a ProjectImportResult.
 */
using Belvara.Importer.Api.Models;

namespace Belvara.Importer.Api;

public interface IProjectImporter
{
    string Name { get; }
    string AcceptedFileExtension { get; }

    Task<ProjectImportResult> Import(string filePath);
}
