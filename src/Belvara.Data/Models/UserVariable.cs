/*
 * Represents an immutable user variable, a name and JSON value scoped to a project Id and all set
 * once by the constructor.
 */
using System;
using System.Text.Json;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class UserVariable : BaseEntity
{
    public UserVariable(Guid projectId, string name, JsonElement value)
    {
        ProjectId = projectId;
        Name = name;
        Value = value;
    }

    public Guid ProjectId { get; }
    public string Name { get; }
    public JsonElement Value { get; }
}
