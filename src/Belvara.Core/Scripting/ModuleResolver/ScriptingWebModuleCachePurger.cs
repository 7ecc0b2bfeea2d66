/*
 * Purges the cache entries for web script modules and their types, passing both cache type names
 * in one call to the cache service.
 */
using System.Threading.Tasks;
using Belvara.Core.Api.Cache;

namespace Belvara.Core.Scripting.ModuleResolver
{
    public partial class ScriptingWebModuleCachePurger : ICachePurger
    {
        public ScriptingWebModuleCachePurger(ICacheService cacheService)
        {
            _cacheService = cacheService;
        }

        public Task Purge()
        {
            return _cacheService.Purge(new[] { "core-scripting-web-modules", "core-scripting-web-module-types" });
        }
    }
}
