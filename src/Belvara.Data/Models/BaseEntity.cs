/*
 * Base for entities that are keyed by an integer Id.
 */
namespace Belvara.Data.Models;

public abstract class BaseEntity
{
    public int Id { get; set; }
}
