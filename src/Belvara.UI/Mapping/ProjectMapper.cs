using System.Collections.Generic;
using System.Linq;
using Belvara.Data.Models;
using Belvara.UI.Models.Projects;
using Riok.Mapperly.Abstractions;

namespace Belvara.UI.Mapping;

/// <summary>
/// Mapper for <see cref="Project"/>s.
/// </summary>
[Mapper]
public sealed partial class ProjectMapper : BaseMapper
{
    /// <summary>
    /// Map to UI project info.
    /// </summary>
    /// <param name="recentProjectInfo">The project info to map.</param>
    /// <returns>The mapped project info.</returns>
    public ProjectInfo MapToUiProjectInfo(RecentProjectInfo recentProjectInfo) => new()
    {
        Path = recentProjectInfo.Path,
        Name = recentProjectInfo.Name
    };

    /// <summary>
    /// Map to UI project info list.
    /// </summary>
    /// <param name="recentProjectInfos">The project infos to map.</param>
    /// <returns>The mapped project infos.</returns>
    public List<ProjectInfo> MapToUiProjectInfos(List<RecentProjectInfo> recentProjectInfos) => recentProjectInfos
        .Select(x => MapToUiProjectInfo(x))
        .ToList();

    /// <summary>
    /// Map to UI project info.
    /// </summary>
    /// <param name="recentProjectInfo">The project info to map.</param>
    /// <returns>The mapped project info.</returns>
    public ProjectInfo MapToUiProjectInfo(Project recentProjectInfo) => new()
    {
        Path = recentProjectInfo.Path,
        Name = recentProjectInfo.Name
    };
}
