using System.Collections.Generic;
using System.Linq;
using Belvara.Importer.Api;
using Belvara.UI.Models.ProjectImporters;
using Riok.Mapperly.Abstractions;

namespace Belvara.UI.Mapping;

/// <summary>
/// Mapper for <see cref="IProjectImporter"/>s.
/// </summary>
[Mapper]
public sealed partial class ProjectImporterMapper : BaseMapper
{
    /// <summary>
    /// Map to UI project importer.
    /// </summary>
    /// <param name="projectImporters">The project importers to map.</param>
    /// <returns>The mapped project importers.</returns>
    public IEnumerable<ProjectImporter> MapToUiProjectImporters(IEnumerable<IProjectImporter> projectImporters) => projectImporters.Select(x => MapToProjectImporter(x));

    /// <summary>
    /// Only the name and the accepted file extension reach the UI. The list is mapped lazily, so
    /// each enumeration maps the importers again.
    /// </summary>
    private ProjectImporter MapToProjectImporter(IProjectImporter source) => new(source.Name, source.AcceptedFileExtension);
}
