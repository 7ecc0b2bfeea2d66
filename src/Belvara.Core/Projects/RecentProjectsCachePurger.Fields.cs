using Belvara.Data;

namespace Belvara.Core.Projects
{
    public partial class RecentProjectsCachePurger
    {
        /// <summary>
        /// Readonly, so the storage instance stays fixed for this purger's lifetime.
        /// </summary>
        private readonly RecentProjectsStorage _recentProjectsStorage;
    }
}
