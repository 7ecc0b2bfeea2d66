/*
 * Tree node for an imported project: a named directory holding nested subdirectories and
 * operations, with an optional auth identifier.
 */
using Belvara.Data.Api.Models;

namespace Belvara.Importer.Api.Models;

public class DirectoryImport(string name)
{
    public string Name { get; set; } = name;

    public Guid? AuthId { get; set; }

    public List<DirectoryImport> Directories { get; set; } = [];

    public List<IOperationWithDetail> Operations { get; set; } = [];
}
