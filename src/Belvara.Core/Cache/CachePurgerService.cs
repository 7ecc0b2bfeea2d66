/*
 * Indexes purgers by Key and runs the requested ones in ascending Priority, awaiting each before
 * the next starts; ListPurgers puts default-enabled purgers first, then orders by Key.
 */
using Belvara.Core.Api.Cache;

namespace Belvara.Core.Cache;

public class CachePurgerService
{
    private readonly IReadOnlyDictionary<string, ICachePurger> _purgers;

    public CachePurgerService(IEnumerable<ICachePurger> purgers)
    {
        // ToDictionary throws ArgumentException if two purgers share a Key.
        _purgers = purgers.ToDictionary(x => x.Key);
    }

    public async Task Purge(IEnumerable<string> keys)
    {
        // OrderBy reads the whole sequence before yielding, so an unknown key throws
        // KeyNotFoundException before any purger runs.
        foreach (var purger in keys.Select(k => _purgers[k]).OrderBy(p => p.Priority))
        {
            await purger.Purge();
        }
    }

    public IEnumerable<ICachePurger> ListPurgers()
    {
        return _purgers.Values.OrderByDescending(x => x.EnabledByDefault).ThenBy(x => x.Key);
    }
}
