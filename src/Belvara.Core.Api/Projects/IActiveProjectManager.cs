using Belvara.Data.Api.Models;

namespace Belvara.Core.Api.Projects;

/// <summary>
/// Hook that gets invoked when the active project is set.
/// </summary>
public interface IActiveProjectSetHook
{
    /// <summary>
    /// Invoked when the active project just got set.
    /// </summary>
    /// <param name="project">The newly selected project.</param>
    public Task ActiveProjectSet(IProject project);
}

/// <summary>
/// Gives access to the currently active project.
/// </summary>
public interface IProjectAccessor
{
    /// <summary>
    /// Gets the currently active project.
    /// </summary>
    public IProject ActiveProject { get; }

    /// <summary>
    /// Gets a value indicating whether the active project is set.
    /// </summary>
    public bool IsActiveProjectSet { get; }
}
