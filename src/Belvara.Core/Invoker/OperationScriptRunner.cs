/*
 * Adds nothing to ScriptRunner; it is a separate type built from the same loader and config.
 */
using Belvara.Core.Scripting;
using Belvara.Core.Scripting.ModuleResolver;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Invoker;

public class OperationScriptRunner(ScriptDocumentLoader loader, IBelvaraConfig config) : ScriptRunner(loader, config)
{
}
