/*
 * Resolves script modules and their type declarations from a source URI; Priority marks a resolver
 * as local, web or bundled.
 */
using System;
using System.Threading.Tasks;
using Belvara.Core.Models.Scripting;

namespace Belvara.Core.Scripting.ModuleResolver
{
    public interface IScriptModuleResolver
    {
        ScriptModuleResolverPriority Priority { get; }

        Task<ScriptModule> ResolveModule(Uri source, string name);

        string ResolveAbsoluteTypesLocation(Uri moduleSource, string typesLocation);

        Task<ScriptTypeDeclaration> ResolveTypes(Uri source, string moduleName, string typesLocation, bool useModuleName);
    }
}
