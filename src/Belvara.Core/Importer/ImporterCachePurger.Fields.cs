using System.Collections.Generic;
using Belvara.Core.Api.Cache;
using Belvara.Core.Api.Importer;

namespace Belvara.Core.Importer
{
    public partial class ImporterCachePurger
    {
        private readonly ICacheService _cacheService;
        /// <summary>
        /// Kept as the injected sequence, so each enumeration walks that sequence again.
        /// </summary>
        private readonly IEnumerable<IImporter> _importers;
    }
}
