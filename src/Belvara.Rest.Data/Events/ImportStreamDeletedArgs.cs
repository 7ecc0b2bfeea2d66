/*
 * Event data that carries the Guid of a deleted import stream.
 */
namespace Belvara.Rest.Data.Events;

public class ImportStreamDeletedArgs : EventArgs
{
	public ImportStreamDeletedArgs(Guid id)
	{
		Id = id;
	}

	public Guid Id { get; }
}
