/*
 * Connects project activation to user variables. The project's stored variables are loaded into
 * the shared VariableState and saved back to user variable storage when the app exits, and unsaved
 * changes are flagged whenever the state reports one.
 */
using Belvara.Core.Api.Projects;
using Belvara.Data;
using Belvara.Data.Api.Models;
using System.Text.Json;

namespace Belvara.Core.UserVariables;

public sealed class VariableService : IActiveProjectSetHook
{
    private readonly IServiceProvider _serviceProvider;
    private readonly VariableState _variableState;

    private bool _hasUnsavedChanges;

    public VariableService(IServiceProvider serviceProvider, VariableState variableState)
    {
        _serviceProvider = serviceProvider;
        _variableState = variableState;
    }

    public async Task ActiveProjectSet(IProject project)
    {
        await LoadVariables(project.Id);

        // The handler captures this project's id, so on exit the variables are stored under the
        // project whose activation registered it.
        AppEvents.AppExiting += (_, _) =>
        {
            SaveVariables(project.Id);
        };

        _variableState.VariablesChanged += (_, _) =>
        {
            _hasUnsavedChanges = true;
        };
    }

    private async Task LoadVariables(Guid projectId)
    {
        var variables = await StorageManager.ExecuteOnUserVariableStorage(
            storage => storage.GetAll(projectId),
            _serviceProvider);
        _variableState.Initialize(variables);
    }

    private void SaveVariables(Guid projectId)
    {
        StorageManager.ExecuteOnUserVariableStorage(
            storage => storage.Store(projectId, _variableState.GetAll()),
            _serviceProvider);
    }
}
