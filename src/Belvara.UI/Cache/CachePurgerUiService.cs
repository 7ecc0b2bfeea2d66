/*
 * Lets the UI purge cache entries and list the available purgers, passing purge keys straight to
 * the core service and mapping purger lists to UI models.
 */
using Belvara.Core.Api.Cache;
using Belvara.UI.Mapping;

namespace Belvara.UI.Cache;

public class CachePurgerUiService
{
    private readonly Core.Cache.CachePurgerService _cachePurgerService;
    private readonly CacheMapper _mapper;

    public CachePurgerUiService(Core.Cache.CachePurgerService cachePurgerService, CacheMapper mapper)
    {
        _cachePurgerService = cachePurgerService;
        _mapper = mapper;
    }

    public Task Purge(IEnumerable<string> keys)
    {
        // Keys are forwarded as given, and the core task is returned directly.
        return _cachePurgerService.Purge(keys);
    }

    public List<Models.Cache.CachePurger> ListPurgers()
    {
        var purgers = _cachePurgerService.ListPurgers();
        return _mapper.MapToUiCachePurgers(purgers);
    }
}
