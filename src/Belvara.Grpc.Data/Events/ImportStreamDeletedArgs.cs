/*
 * Event payload that carries the Id of a deleted import stream.
 */
namespace Belvara.Grpc.Data.Events;

public class ImportStreamDeletedArgs : EventArgs
{
    public ImportStreamDeletedArgs(Guid id)
    {
        Id = id;
    }

    public Guid Id { get; }
}
