/*
 * Callback invoked so the app can react after it has been updated.
 */
namespace Belvara.Core.Updater
{
    public interface IAppUpdatedHook
    {
        void OnAppUpdated();
    }
}
