namespace Belvara.Core.Api.Utils;

/// <summary>
/// Takes path relative to core data directory and makes it absolute. This is not used by operations.
/// </summary>
public interface IDataPathProvider
{
    /// <summary>
    /// This will create a data file path. The created path starts in the core data directory and
    /// ends in the operation cache directory.
    /// </summary>
    /// <remarks>
    /// Starting with version Belvara 1.3.0/Belvara Desktop 0.7.9 the cache directory name is based on a hash of the parent directory.
    /// This is done to circumvent path too long errors on Windows and should reduce the likelihood of Belvara folders interfering with build functionality on downstream git projects.
    /// </remarks>
    /// <param name="subDirectory">A subdirectory that is used for things like secret management, request caching and history. With the increment to 1.3.0, this is a subdirectory under Belvara/Data.</param>
    /// <returns>The absolute file path and the same path relative to the data directory.</returns>
    public (string Absolute, string Relative) GetDataFilePath(string subDirectory);

    /// <summary>
    /// Returns the absolute path to a relative data path.
    /// </summary>
    /// <param name="relativePath">The relative path.</param>
    /// <returns>The absolute path.</returns>
    public string RelativeDataPathToAbsolute(string relativePath);
}
