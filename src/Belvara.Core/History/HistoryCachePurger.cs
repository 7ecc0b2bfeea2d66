/*
 * Cache purger that deletes stored history by returning the task from HistoryStorage.Purge.
 */
using System.Threading.Tasks;
using Belvara.Core.Api.Cache;
using Belvara.Data;

namespace Belvara.Core.History
{
    public partial class HistoryCachePurger : ICachePurger
    {
        public HistoryCachePurger(HistoryStorage storage)
        {
            _storage = storage;
        }

        public Task Purge()
        {
            return _storage.Purge();
        }
    }
}
