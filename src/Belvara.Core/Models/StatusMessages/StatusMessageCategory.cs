/*
 * Categories of status messages, one for each kind of long-running activity or auth.
 */
namespace Belvara.Core.Models.StatusMessages
{
    public enum StatusMessageCategory
    {
        RunningImporters,
        ResolvingScriptingModules,
        InvokingOperation,
        RunningOperationCollection,
        Auth,
    }
}
