/*
 * The package manager the app was installed through, or None.
 */
namespace Belvara.Core.Models
{
    public enum AppPackageManager
    {
        None,
        Snapcraft,
    }
}
