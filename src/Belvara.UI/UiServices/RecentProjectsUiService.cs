/*
 * Passes recent-project requests from the UI to ProjectService and converts the results into UI
 * ProjectInfo models.
 */
using System.Text.Json;
using Belvara.Core.Projects;
using Belvara.Data.Models;
using Belvara.UI.Mapping;
using Belvara.UI.Models.Projects;
using Belvara.UI.Utils;

namespace Belvara.UI.UiServices;

public class RecentProjectsUiService
{
    private readonly ProjectService _projectService;
    private readonly ProjectMapper _mapper;

    public RecentProjectsUiService(ProjectService projectService, ProjectMapper mapper)
    {
        _projectService = projectService;
        _mapper = mapper;
    }

    /// <summary>
    /// Gets the list from ProjectService, then maps it with ProjectMapper.
    /// </summary>
    public async Task<List<ProjectInfo>> GetRecentProjects()
    {
        var recentProjectInfos = await _projectService.GetRecentProjects();
        return _mapper.MapToUiProjectInfos(recentProjectInfos);
    }

    /// <summary>
    /// Same mapping as GetRecentProjects, but the source list comes from ProjectService with the
    /// active project left out.
    /// </summary>
    public async Task<List<ProjectInfo>> GetRecentProjectsWithoutActiveProject()
    {
        var recentProjectInfos = await _projectService.GetRecentProjectsWithoutActiveProject();
        return _mapper.MapToUiProjectInfos(recentProjectInfos);
    }

    /// <summary>
    /// Forwards the path to ProjectService without any mapping or checks.
    /// </summary>
    public async Task RemoveRecentProject(string path)
    {
        await _projectService.RemoveRecentProject(path);
    }
}
