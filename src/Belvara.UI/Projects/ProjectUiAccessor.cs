/*
 * Exposes the active project to the UI. ActiveProject is read afresh and mapped into a ProjectInfo
 * on every call, so each result follows the project that is active at that moment.
 */
using Belvara.Core.Projects;
using Belvara.UI.Mapping;
using Belvara.UI.Models.Projects;

namespace Belvara.UI.Projects;

public class ProjectUiAccessor
{
    private readonly ProjectAccessor _projectAccessor;
    private readonly ProjectMapper _mapper;

    public ProjectUiAccessor(ProjectAccessor projectAccessor, ProjectMapper mapper)
    {
        _projectAccessor = projectAccessor;
        _mapper = mapper;
    }

    public ProjectInfo GetActiveProject()
    {
        return _mapper.MapToUiProjectInfo(_projectAccessor.ActiveProject);
    }
}
