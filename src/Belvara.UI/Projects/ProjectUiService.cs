/*
 * Runs project actions from the UI: opening a project by path or the example project, creating a
 * project, or launching one in a separate process. Both open paths load the project through the
 * core service and navigate the main window only after loading succeeds. A
 * ProjectNotFoundException becomes a false result, and other exceptions propagate.
 */
using Belvara.Core.Exceptions;
using Belvara.Core.Projects;
using Belvara.Data.Models;
using Belvara.UI.Mapping;
using Belvara.UI.Models.Projects;
using Belvara.UI.UiServices;

namespace Belvara.UI.Projects;

public class ProjectUiService
{
    private readonly ProjectService _service;
    private readonly WindowService _windowService;
    private readonly ProjectMapper _mapper;

    public ProjectUiService(ProjectService service, WindowService windowService, ProjectMapper mapper)
    {
        _service = service;
        _windowService = windowService;
        _mapper = mapper;
    }

    public void OpenInNewProcess(string path)
    {
        _service.OpenProjectInNewProcess(path);
    }

    public async Task<bool> Open(OpenProjectRequest request)
    {
        Project project;
        try
        {
            project = await _service.LoadProject(request.Path);
        }
        catch (ProjectNotFoundException)
        {
            return false;
        }

        await _windowService.NavigateMainWindowToProject(project, request.Initial);
        return true;
    }

    public async Task<ProjectInfo> Create(string projectPath)
    {
        // Creating only returns the mapped project info and does not navigate any window.
        var project = await _service.CreateProject(projectPath);
        return _mapper.MapToUiProjectInfo(project);
    }

    public async Task<bool> OpenExampleProject()
    {
        Project project;
        try
        {
            project = await _service.LoadExampleProject("https://repo.example/example-org/example-project.git");
        }
        catch (ProjectNotFoundException)
        {
            return false;
        }

        // The example project always opens as non-initial, while Open passes the request's Initial
        // flag.
        await _windowService.NavigateMainWindowToProject(project, false);
        return true;
    }
}
