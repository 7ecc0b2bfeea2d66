/*
 * A project file node with a Guid id and an optional active environment.
 */
namespace Belvara.Data.Api.Models;

public interface IProject : IFileNode
{
    Guid Id { get; }
    IEnvironment? ActiveEnvironment { get; }
}
