/*
 * Builds UI cache-purger entries from purger interfaces, singly or for a whole sequence, copying
 * only the key and the default-enabled flag.
 */
using System.Collections.Generic;
using System.Linq;
using Belvara.Core.Api.Cache;
using Belvara.UI.Models.Cache;
using Riok.Mapperly.Abstractions;

namespace Belvara.UI.Mapping
{
    [Mapper]
    public sealed partial class CacheMapper : BaseMapper
    {
        public CachePurger MapToUiCachePurger(ICachePurger cachePurger)
        {
            return new CachePurger
            {
                Key = cachePurger.Key,
                EnabledByDefault = cachePurger.EnabledByDefault,
            };
        }

        public List<CachePurger> MapToUiCachePurgers(IEnumerable<ICachePurger> cachePurgers)
        {
            // A null sequence makes Select throw ArgumentNullException.
            return cachePurgers.Select(x => MapToUiCachePurger(x)).ToList();
        }
    }
}
