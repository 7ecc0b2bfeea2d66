/*
 * Whether the app runs with a user interface or as a command-line tool.
 */
namespace Belvara.Core.Models
{
    public enum AppKind
    {
        Ui,
        Cli,
    }
}
