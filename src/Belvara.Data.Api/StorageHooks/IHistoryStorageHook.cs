/*
 * A hook keyed by string, called before a history entry is deleted.
 */
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Data.Api.StorageHooks;

public interface IHistoryStorageHook : IAdapter<string>
{
    Task PrepareHistoryEntryForDeletion(IHistoryEntry entry);
}
