/*
 * Purges the caches of all registered importers with a single call to the cache service.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvara.Common.Extensions;
using Belvara.Core.Api.Cache;
using Belvara.Core.Api.Importer;

namespace Belvara.Core.Importer
{
    public partial class ImporterCachePurger : ICachePurger
    {
        public ImporterCachePurger(ICacheService cacheService, IEnumerable<IImporter> importers)
        {
            _cacheService = cacheService;
            _importers = importers;
        }

        public Task Purge()
        {
            // Importers with no cache type are dropped: with types a, null and b, only a and b are
            // purged.
            var cacheTypes = _importers.Select(x => x.CacheType).WhereNotNull().ToArray();
            return _cacheService.Purge(cacheTypes);
        }
    }
}
