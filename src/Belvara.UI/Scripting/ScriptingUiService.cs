/*
 * A thin UI facade over the scripting service. Each method forwards its argument unchanged and
 * returns the core result: type declarations for an operation path or for code, and the imports
 * found in a code string.
 */
using Belvara.Core.Models.Scripting;
using Belvara.Core.Scripting;

namespace Belvara.UI.Scripting;

public class ScriptingUiService
{
    private readonly ScriptingService _service;

    public ScriptingUiService(ScriptingService service)
    {
        _service = service;
    }

    public Task<IEnumerable<ScriptTypeDeclaration>> GetApiTypeDeclarations(string operationPath)
    {
        return _service.GetApiTypeDeclarations(operationPath);
    }

    public IEnumerable<string> FindImports(string code)
    {
        return _service.FindImports(code);
    }

    public Task<IEnumerable<ScriptTypeDeclaration>> GetTypeDeclarationsFromCode(string code)
    {
        return _service.GetTypeDeclarationsFromCode(code);
    }
}
