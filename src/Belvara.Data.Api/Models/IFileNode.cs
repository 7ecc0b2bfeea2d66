/*
 * Base for anything stored at a path; SetPath keeps Name derived from Path.
 */
namespace Belvara.Data.Api.Models;

public interface IFileNode
{
    string Path { get; set; }
    string Name { get; set; }
}
