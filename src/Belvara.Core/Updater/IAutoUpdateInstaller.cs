/*
 * Runs an installer script and can restart the app afterwards.
 */
namespace Belvara.Core.Updater
{
    public interface IAutoUpdateInstaller
    {
        string InstallerScriptExtension { get; }

        void Install(string installerScriptPath, string installerPath, bool restartApp);
    }
}
