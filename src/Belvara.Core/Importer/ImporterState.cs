/*
 * Whether an importer run is in progress or idle.
 */
namespace Belvara.Core.Importer
{
    public enum ImporterState
    {
        Idle,
        Running,
    }
}
