/*
 * Publishes import-stream deletions to subscribers. Only code in this assembly can raise the
 * event, through the internal method.
 */
namespace Belvara.Rest.Data.Events;

public class ImportStreamEvents
{
	public event EventHandler<ImportStreamDeletedArgs>? ImportStreamDeleted;

	internal void OnImportStreamDeleted(Guid id)
	{
		// The null-conditional invoke makes raising the event a no-op when nobody has subscribed.
		ImportStreamDeleted?.Invoke(this, new ImportStreamDeletedArgs(id));
	}
}
