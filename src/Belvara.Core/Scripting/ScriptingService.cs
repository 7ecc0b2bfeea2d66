/*
 * Serves script editing with type information. For an operation path it loads the operation's
 * details and builds script API declarations from them. For raw code it lists the imports or gets
 * the code's module type declarations from the module resolver.
 */
using Belvara.Core.Models.Scripting;
using Belvara.Core.Operations;
using Belvara.Core.Scripting.Declarations;
using Belvara.Core.Scripting.ModuleResolver;

namespace Belvara.Core.Scripting;

public class ScriptingService
{
    private readonly ScriptModuleResolver _moduleResolver;
    private readonly OperationService _operationService;
    private readonly ScriptApiDeclarationProvider _scriptApiDeclarationProvider;

    public ScriptingService(ScriptModuleResolver moduleResolver, OperationService operationService, ScriptApiDeclarationProvider scriptApiDeclarationProvider)
    {
        _moduleResolver = moduleResolver;
        _operationService = operationService;
        _scriptApiDeclarationProvider = scriptApiDeclarationProvider;
    }

    public async Task<IEnumerable<ScriptTypeDeclaration>> GetApiTypeDeclarations(string operationPath)
    {
        // The declarations depend on the loaded operation, so the load is awaited before they are
        // built.
        var operation = await _operationService.LoadOperationWithDetails(operationPath);
        return _scriptApiDeclarationProvider.BuildDeclarations(operation);
    }

    public IEnumerable<string> FindImports(string code)
    {
        return ScriptImportResolver.FindImports(code);
    }

    public Task<IEnumerable<ScriptTypeDeclaration>> GetTypeDeclarationsFromCode(string code)
    {
        return _moduleResolver.ResolveRecursiveFromCode(code);
    }
}
