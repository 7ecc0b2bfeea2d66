/*
 * Records which environment is selected for a project. A null EnvironmentId means no environment
 * is selected.
 */
using System;

namespace Belvara.Data.Models;

public class ActiveEnvironment
{
    public ActiveEnvironment(Guid projectId, Guid? environmentId)
    {
        ProjectId = projectId;
        EnvironmentId = environmentId;
    }

    /// <summary>
    /// A parameterless constructor that leaves ProjectId at Guid.Empty until it is set through its
    /// private setter.
    /// </summary>
    private ActiveEnvironment()
    {
    }

    public Guid ProjectId { get; private set; }
    public Guid? EnvironmentId { get; set; }
}
