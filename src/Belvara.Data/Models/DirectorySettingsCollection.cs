/*
 * A directory settings file node holding a list of entries. Path and Name are excluded from JSON.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class DirectorySettingsCollection : IFileNode
{
    [JsonIgnore]
    public string Path { get; set; } = string.Empty;
    [JsonIgnore] 
    public string Name { get; set; } = string.Empty;

    public List<DirectorySettingsEntry> Settings { get; set; } = [];

    /// <summary>
    /// Also true when Settings has no entries, because All returns true for an empty sequence.
    /// </summary>
    public bool IsEmpty()
    {
        return Settings.All(x => x.IsEmpty());
    }
}
