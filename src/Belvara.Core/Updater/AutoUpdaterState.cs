/*
 * Stages of the auto-updater, from idle or disabled through to waiting for the app to exit.
 */
namespace Belvara.Core.Updater
{
    public enum AutoUpdaterState
    {
        Idle,
        Disabled,
        Checking,
        Downloading,
        WaitingForAppExit,
    }
}
