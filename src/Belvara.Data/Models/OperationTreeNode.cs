/*
 * Serves as the base for operation-tree nodes, holding path and naming data that is excluded from
 * JSON.
 */
using System.Text.Json.Serialization;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public abstract class OperationTreeNode : IFileNode
{
    private string _projectRelativePath = string.Empty;

    [JsonIgnore]
    public string Path { get; set; } = string.Empty;

    [JsonIgnore]
    public string ProjectRelativePath
    {
        get => _projectRelativePath;
        // Also recomputes the extension-less form by joining the directory part with the bare file
        // name, so "a/b/get.json" becomes "a/b/get" joined with the platform's separator.
        set
        {
            _projectRelativePath = value;
            ProjectRelativePathWithoutExtension =
                System.IO.Path.Join(System.IO.Path.GetDirectoryName(value), System.IO.Path.GetFileNameWithoutExtension(value));
        }
    }

    [JsonIgnore]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Reports the runtime class name, so each subclass gives its own name.
    /// </summary>
    [JsonIgnore]
    public string Type => GetType().Name;

    /// <summary>
    /// Can be set only through the ProjectRelativePath setter, and is not mapped to a database
    /// column.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Schema.NotMapped]
    [JsonIgnore]
    public string ProjectRelativePathWithoutExtension { get; private set; } = string.Empty;
}
