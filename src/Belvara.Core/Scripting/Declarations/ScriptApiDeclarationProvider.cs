/*
 * Supplies the TypeScript namespace declarations for the script APIs an operation exposes, one per
 * API descriptor.
 */
using System.Collections.Generic;
using System.Linq;
using Belvara.Core.Api.Scripting;
using Belvara.Core.Models.Scripting;
using Belvara.Data.Api.Models;
using Belvara.Infra.Adapters;

namespace Belvara.Core.Scripting.Declarations;

public class ScriptApiDeclarationProvider
{
    private readonly MultiAdapterProvider<string, IScriptApiProvider> _provider;

    public ScriptApiDeclarationProvider(MultiAdapterProvider<string, IScriptApiProvider> provider)
    {
        _provider = provider;
    }

    internal IEnumerable<ScriptTypeDeclaration> BuildDeclarations(IOperationWithDetail operation)
    {
        // Adapters are looked up under "core" and the operation's invoker name; each may return
        // several descriptors, and Select is lazy, so nothing is built until the result is
        // enumerated.
        return _provider.GetAdapters("core", operation.InvokerName)
            .SelectMany(x => x.GetOperationScriptApi(operation))
            .Select(ScriptApiDeclarationBuilder.Build);
    }
}
