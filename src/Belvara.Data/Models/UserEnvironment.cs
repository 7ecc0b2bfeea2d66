/*
 * Stores per-user JSON content for one environment of one project, linked by their Guids. The
 * identifiers are fixed after construction, and only Content can change.
 */
using System;
using System.Text.Json;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class UserEnvironment
{
    public UserEnvironment(IProject project, Environment environment, JsonElement content)
    {
        EnvironmentId = environment.Id;
        ProjectId = project.Id;
        Content = content;
    }

    private UserEnvironment()
    {
    }

    public int Id { get; private set; }
    public Guid EnvironmentId { get; private set; }
    public Guid ProjectId { get; private set; }
    public JsonElement Content { get; set; }
}
