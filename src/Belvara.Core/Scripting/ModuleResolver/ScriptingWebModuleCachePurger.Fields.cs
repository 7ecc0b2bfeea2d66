using Belvara.Core.Api.Cache;

namespace Belvara.Core.Scripting.ModuleResolver
{
    public partial class ScriptingWebModuleCachePurger
    {
        private readonly ICacheService _cacheService;
    }
}
