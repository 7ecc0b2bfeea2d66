/*
 * Maps a release channel to its appcast URL, version suffix and release-notes URL. Alpha and Beta
 * each have their own values, and every other channel value falls to the default arm.
 */
namespace Belvara.Data.Models;

public static class AppReleaseChannelExtensions
{
    /// <summary>
    /// Matches the file name at the end of each appcast URL returned below.
    /// </summary>
    public const string AppCastFilename = "appcast.json";

    /// <summary>
    /// Any value other than Alpha or Beta, including a value with no enum member, gets the stable
    /// download URL.
    /// </summary>
    public static string GetAppCastUrl(this AppReleaseChannel channel)
    {
        return channel switch
        {
            AppReleaseChannel.Alpha => "https://alpha-downloads.app-host.example/appcast.json",
            AppReleaseChannel.Beta => "https://beta-downloads.app-host.example/appcast.json",
            _ => "https://stable-downloads.app-host.example/appcast.json",
        };
    }

    /// <summary>
    /// The default arm returns an empty string, so only Alpha and Beta produce a non-empty suffix.
    /// </summary>
    public static string GetVersionSuffix(this AppReleaseChannel channel)
    {
        return channel switch
        {
            AppReleaseChannel.Alpha => "alpha",
            AppReleaseChannel.Beta => "beta",
            _ => string.Empty,
        };
    }

    public static string GetReleaseNotesUrl(this AppReleaseChannel channel)
    {
        return channel switch
        {
            AppReleaseChannel.Alpha => "https://app-host.example/docs/release-notes/alpha",
            AppReleaseChannel.Beta => "https://app-host.example/docs/release-notes/beta",
            _ => "https://app-host.example/docs/release-notes",
        };
    }
}
