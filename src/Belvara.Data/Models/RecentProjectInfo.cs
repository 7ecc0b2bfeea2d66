/*
 * Represents a row of the RecentProjects table, copying a project's name and path and storing its
 * Index in the recent list.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class RecentProjectInfo : BaseEntity
{
    public RecentProjectInfo(IProject project, int index)
    {
        Name = project.Name;
        Path = project.Path;
        Index = index;
    }

    public RecentProjectInfo()
    {
    }

    public string Name { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
    public int Index { get; set; }
}
