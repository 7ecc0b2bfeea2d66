/*
 * Client callback notified when the active project is modified.
 */
using Belvara.Core;
using Belvara.UI.Models.Projects;

namespace Belvara.UI.ClientServices;

public interface IProjectClientService
{
    Task ActiveProjectModified(DataEventArgs<ProjectInfo> project);
}
