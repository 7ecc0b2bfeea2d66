using Belvara.Data;

namespace Belvara.Core.History
{
    public partial class HistoryCachePurger
    {
        /// <summary>
        /// Set once. The readonly field keeps this purger tied to a single storage instance.
        /// </summary>
        private readonly HistoryStorage _storage;
    }
}
