/*
 * An environment stored as a file node and identified by a Guid.
 */
namespace Belvara.Data.Api.Models;

public interface IEnvironment : IFileNode
{
    Guid Id { get; }
}
