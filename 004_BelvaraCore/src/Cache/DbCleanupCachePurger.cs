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
        /// Normal priority places this purger among the other purgers.
        /// </summary>
        public CachePurgerPriority Priority => CachePurgerPriority.Normal;

        public Task Purge()
        {
            // Compacts and cleans the database.
            return _db.Cleanup();
        }
    }
}
