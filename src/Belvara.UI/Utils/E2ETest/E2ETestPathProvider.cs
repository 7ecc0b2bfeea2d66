/*
 * Points both application data and local application data at the same test data folder under the
 * solution root. The root is found by walking up from this source file's directory until a folder
 * contains a .sln file.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Runtime.CompilerServices;
using Belvara.Data.FileSystem;

namespace Belvara.UI.Utils.E2ETest;

public class E2ETestPathProvider : PathProvider
{
    private readonly IFileSystem _fileSystem;

    public E2ETestPathProvider(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
        ApplicationData = Path.GetFullPath(Path.Join(FindSolutionDirectory(), "test", "TestData", "TestApplicationData"));
        LocalApplicationData = Path.GetFullPath(Path.Join(FindSolutionDirectory(), "test", "TestData", "TestApplicationData"));
    }

    protected override string ApplicationData { get; }

    protected override string LocalApplicationData { get; }

    /// <summary>
    /// CallerFilePath fills in this file's compile-time path, so the search starts in the source
    /// tree rather than at the running binary. It throws if no ancestor folder holds a solution
    /// file.
    /// </summary>
    private string FindSolutionDirectory([CallerFilePath] string? file = null)
    {
        var directoryName = Path.GetDirectoryName(file);
        while (directoryName != null)
        {
            if (_fileSystem.Directory.GetFiles(directoryName, "*.sln", SearchOption.TopDirectoryOnly).Length != 0)
                return directoryName;
            directoryName = Path.GetDirectoryName(directoryName);
        }

        throw new InvalidOperationException("Couldn't find solution root");
    }
}
