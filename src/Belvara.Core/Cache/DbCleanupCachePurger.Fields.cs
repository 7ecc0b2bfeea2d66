using Belvara.Data;

namespace Belvara.Core.Cache
{
    public partial class DbCleanupCachePurger
    {
        /// <summary>
        /// Assigned only in the constructor in the other part of this class.
        /// </summary>
        private readonly GlobalDbContext _db;
    }
}
