/*
 * Describes how the current launch relates to an update or a fresh installation.
 */
namespace Belvara.Data.Models;

public enum AppLaunchInfo
{
    NoInfo,
    NoUpdate,
    FirstLaunchAfterUpdate,
    FirstLaunchAfterInstallation
}
