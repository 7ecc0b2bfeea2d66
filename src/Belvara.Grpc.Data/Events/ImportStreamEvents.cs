/*
 * Publishes import-stream deletion to subscribers; the trigger is internal, so only this assembly
 * raises it.
 */
namespace Belvara.Grpc.Data.Events;

public class ImportStreamEvents
{
    public event EventHandler<ImportStreamDeletedArgs>? ImportStreamDeleted;

    internal void OnImportStreamDeleted(Guid id)
    {
        ImportStreamDeleted?.Invoke(this, new ImportStreamDeletedArgs(id));
    }
}
