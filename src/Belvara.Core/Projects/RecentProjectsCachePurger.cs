/*
 * Cache purger that clears the recent projects list by returning the task from
 * RecentProjectsStorage.Purge.
 */
using System.Threading.Tasks;
using Belvara.Core.Api.Cache;
using Belvara.Data;

namespace Belvara.Core.Projects
{
    public partial class RecentProjectsCachePurger : ICachePurger
    {
        public RecentProjectsCachePurger(RecentProjectsStorage recentProjectsStorage)
        {
            _recentProjectsStorage = recentProjectsStorage;
        }

        public Task Purge()
        {
            return _recentProjectsStorage.Purge();
        }
    }
}
