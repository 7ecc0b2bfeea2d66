/*
 * Relays changes of the active project to the UI client. Register must run once to subscribe.
 * After that, each ActiveProjectModified event is mapped into UI project info and sent on with its
 * External flag kept. Calling Register twice subscribes twice and sends each change twice.
 */
using Belvara.Core;
using Belvara.Core.Projects;
using Belvara.Data.Models;
using Belvara.UI.Api.UiServices;
using Belvara.UI.ClientServices;
using Belvara.UI.Mapping;
using Belvara.UI.Models.Projects;

namespace Belvara.UI.Projects;

public class ProjectUiAccessorEvents : IUiEventService
{
    private readonly ProjectAccessor _projectAccessor;
    private readonly ProjectMapper _mapper;
    private readonly IProjectClientService _projectClientService;

    public ProjectUiAccessorEvents(ProjectAccessor projectAccessor, ProjectMapper mapper, IProjectClientService projectClientService)
    {
        _projectAccessor = projectAccessor;
        _mapper = mapper;
        _projectClientService = projectClientService;
    }

    public void Register()
    {
        _projectAccessor.ActiveProjectModified += ActiveProjectModified;
    }

    /// <summary>
    /// async void fits the event-handler signature, and the await happens only inside the handler,
    /// so whoever raises the event does not wait for the client to receive it.
    /// </summary>
    private async void ActiveProjectModified(object sender, DataEventArgs<Project> e)
    {
        var args = new DataEventArgs<ProjectInfo>(_mapper.MapToUiProjectInfo(e.Data), e.External);
        await _projectClientService.ActiveProjectModified(args);
    }
}
