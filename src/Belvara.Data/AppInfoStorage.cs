/*
 * Manages a single AppInfo row that holds the installed version, release channel and installation
 * date. Get, SetVersion and Update build a new AppInfo when none is stored, while TryGet only
 * reads. SetVersion classifies the launch by comparing the stored version with the running one.
 * The writing methods pass their work to the context's retry-transaction helpers.
 */
using Belvara.Common.Extensions;
using Belvara.Data.Models;
using Microsoft.EntityFrameworkCore;

namespace Belvara.Data;

public class AppInfoStorage
{
    private readonly GlobalDbContext _dbContext;
    private readonly TimeProvider _timeProvider;

    public AppInfoStorage(GlobalDbContext db, TimeProvider timeProvider)
    {
        _dbContext = db;
        _timeProvider = timeProvider;
    }

    public AppInfo? TryGet()
    {
        // SingleOrDefault throws if the table ever holds more than one row; an empty table yields
        // null and nothing is created.
        return _dbContext.AppInfos.SingleOrDefault();
    }

    public Task<AppInfo> Get()
    {
        return _dbContext.RunInRetryTransactionAsync(async () =>
        {
            var appInfo = await _dbContext.AppInfos.SingleOrDefaultAsync();
            if (appInfo != null)
            {
                return appInfo;
            }

            appInfo = new AppInfo();
            _dbContext.AppInfos.Add(appInfo);
            await _dbContext.SaveChangesAsync();

            return appInfo;
        });
    }

    public (AppInfo Info, AppLaunchInfo LaunchInfo) SetVersion(string currentVersion, AppReleaseChannel releaseChannel)
    {
        return _dbContext.RunInRetryTransaction(() =>
        {
            var appInfo = _dbContext.AppInfos.SingleOrDefault() ?? new AppInfo();
            // The comparison is ordinal, so a difference only in casing still counts as a new
            // version. An unchanged version returns without saving.
            if (appInfo.InstalledVersion.Equals(currentVersion, StringComparison.Ordinal))
            {
                return (appInfo, AppLaunchInfo.NoUpdate);
            }

            // Id 0 means the AppInfo was just built because the table is empty, which marks a
            // first launch after installation. A stored "1.2.0" replaced by "1.3.0" gives
            // FirstLaunchAfterUpdate.
            var isInitialLaunch = appInfo.Id == 0 || string.IsNullOrWhiteSpace(appInfo.InstalledVersion);

            appInfo.ReleaseChannel = releaseChannel;
            appInfo.InstalledVersion = currentVersion;
            appInfo.VersionInstallationDate = _timeProvider.GetLocalNowDateTime();
            _dbContext.AppInfos.Update(appInfo);
            _dbContext.SaveChanges();

            var info = isInitialLaunch ? AppLaunchInfo.FirstLaunchAfterInstallation : AppLaunchInfo.FirstLaunchAfterUpdate;
            return (appInfo, info);
        });
    }

    public Task<AppInfo> Update(Action<AppInfo> updater)
    {
        return _dbContext.RunInRetryTransactionAsync(async () =>
        {
            var appInfo = await _dbContext.AppInfos.SingleOrDefaultAsync() ?? new AppInfo();

            updater(appInfo);
            _dbContext.AppInfos.Update(appInfo);
            await _dbContext.SaveChangesAsync();

            return appInfo;
        });
    }
}
