/*
 * Keeps one active-environment row per project, keyed by the project id, and mirrors it onto the
 * in-memory Project. StoreActiveEnvironmentId upserts and saves before updating the project, while
 * LoadActiveEnvironment only reads and applies.
 */
using Belvara.Data.Models;
using Microsoft.EntityFrameworkCore;

namespace Belvara.Data;

public class ActiveEnvironmentStorage
{
    private readonly GlobalDbContext _context;

    public ActiveEnvironmentStorage(GlobalDbContext context)
    {
        _context = context;
    }

    /// <summary>
    /// A null environmentId is stored as it is, so the row records that no environment is active
    /// instead of being removed.
    /// </summary>
    public async Task StoreActiveEnvironmentId(Guid? environmentId, Project project)
    {
        var activeEnvironment = await _context.ActiveEnvironments.FindAsync(project.Id);
        if (activeEnvironment == null)
        {
            activeEnvironment = new ActiveEnvironment(project.Id, environmentId);
            _context.ActiveEnvironments.Add(activeEnvironment);
        }
        else
        {
            activeEnvironment.EnvironmentId = environmentId;
            _context.ActiveEnvironments.Update(activeEnvironment);
        }

        await _context.SaveChangesAsync();
        SetActiveEnvironmentInProject(project, activeEnvironment);
    }

    public async Task LoadActiveEnvironment(Project project)
    {
        var activeEnvironment = await _context.ActiveEnvironments.FindAsync(project.Id);
        SetActiveEnvironmentInProject(project, activeEnvironment);
    }

    private void SetActiveEnvironmentInProject(Project project, ActiveEnvironment? activeEnvironment)
    {
        // Matches against the project's loaded Environments, so when no row exists or the stored
        // id names no environment in the list, ActiveEnvironment ends up null.
        project.ActiveEnvironment = project.Environments.Find(e => e.Id == activeEnvironment?.EnvironmentId);
    }
}
