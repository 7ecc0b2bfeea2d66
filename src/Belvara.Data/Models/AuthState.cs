/*
 * A state string and an options hash tied to a project, an auth config and the project's
 * environment at the time of creation. Outside the class, every property is read-only.
 */
using System;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class AuthState
{
    private AuthState()
    {
    }

    public AuthState(IProject project, Guid authConfigId, string state, byte[] optionsHash)
    {
        ProjectId = project.Id;
        AuthConfigId = authConfigId;
        // Copies the active environment id once, at construction. It is null when the project has
        // none, and a later environment switch does not change it.
        EnvironmentId = project.ActiveEnvironment?.Id;
        State = state;
        OptionsHash = optionsHash;
    }

    public int Id { get; private set; }

    public Guid ProjectId { get; private set; }
    public Guid? EnvironmentId { get; private set; }
    public Guid AuthConfigId { get; private set; }

    public string State { get; private set; } = string.Empty;

    public byte[] OptionsHash { get; private set; } = Array.Empty<byte>();
}
