/*
 * Whether a script type declaration is a module or a namespace.
 */
namespace Belvara.Core.Models.Scripting
{
    public enum ScriptTypeDeclarationType
    {
        Module,
        Namespace,
    }
}
