/*
 * Adapts the core importer for the UI. GetImporters maps the core importer list into UI importer
 * models. Import passes the request's importer name and file path straight through and returns the
 * importer's string result unchanged.
 */
using Belvara.Importer;
using Belvara.UI.Mapping;
using Belvara.UI.Models.ProjectImporters;
using ProjectImporter = Belvara.Importer.ProjectImporter;
using ProjectImporterModels = Belvara.UI.Models.ProjectImporters;

namespace Belvara.UI.ProjectImporters;

public class ProjectImporterUiService
{
    private readonly ProjectImporter _projectImporter;
    private readonly ProjectImporterMapper _mapper;

    public ProjectImporterUiService(
        ProjectImporter projectImporter,
        ProjectImporterMapper mapper)
    {
        _projectImporter = projectImporter;
        _mapper = mapper;
    }

    public IEnumerable<ProjectImporterModels.ProjectImporter> GetImporters()
    {
        var importers = _projectImporter.GetImporters();
        return _mapper.MapToUiProjectImporters(importers);
    }

    public async Task<string> Import(ProjectImportRequest request)
    {
        return await _projectImporter.Import(request.ImporterName, request.FilePath);
    }
}
