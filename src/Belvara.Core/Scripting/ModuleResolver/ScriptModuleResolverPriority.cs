/*
 * Where a module resolver looks: local, web or bundled.
 */
namespace Belvara.Core.Scripting.ModuleResolver
{
    public enum ScriptModuleResolverPriority
    {
        Local,
        Web,
        Bundled,
    }
}
