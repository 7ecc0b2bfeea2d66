using System.Threading.Tasks;
using Belvara.Core.Api.Cache;
using Belvara.Data;

namespace Belvara.Core.Cache
{
    public partial class DbCleanupCachePurger : ICachePurger
    {
        public DbCleanupCachePurger(GlobalDbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// Runs after the other purgers, so the rows they deleted are compacted away.
        /// </summary>
        public CachePurgerPriority Priority => CachePurgerPriority.CleanUpDatabase;

        public Task Purge()
        {
            // Compacts and cleans the database.
            return _db.Cleanup();
        }
    }
}
