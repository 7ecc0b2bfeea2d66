/*
 * Represents a project, whose serialized data is its Id plus lists of import streams, auth configs
 * and certificates. Name, Path and the environments are marked JsonIgnore and filled at runtime.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class Project : IProject
{
    public Project(string path)
    {
        Path = path;
        // Name is derived from this project's file name without extension, so Path must be set
        // first.
        Name = this.GetFileNameWithoutExtension();
    }

    public Project()
    {
        Path = string.Empty;
        Name = string.Empty;
    }

    /// <summary>
    /// Each new instance gets a fresh Guid until a setter or deserialization replaces it.
    /// </summary>
    public Guid Id { get; set; } = Guid.NewGuid();

    public List<ImportStream> ImportStreams { get; set; } = new();
    public List<AuthConfig> AuthConfigs { get; set; } = new();
    public List<Certificate> Certificates { get; set; } = new();

    [JsonIgnore]
    public string Name { get; set; }

    [JsonIgnore]
    public Environment ActiveEnvironment { get; set; }
    [JsonIgnore]
    public List<Environment> Environments { get; set; } = new();

    /// <summary>
    /// Exposes the concrete ActiveEnvironment through the interface type.
    /// </summary>
    [JsonIgnore]
    IEnvironment IProject.ActiveEnvironment => ActiveEnvironment;

    [JsonIgnore]
    public string Path { get; set; }
}
