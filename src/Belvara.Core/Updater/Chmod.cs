namespace Belvara.Core.Updater;

/// <summary>
/// Sets Unix permission bits, e.g. 0b111_000_000 for owner read, write and execute.
/// </summary>
internal static class Chmod
{
    internal static void Set(string path, int mode) => File.SetUnixFileMode(path, (UnixFileMode)mode);
}
