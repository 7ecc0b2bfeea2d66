/*
 * Computes relative paths for the UI and reveals a file or folder in the platform's file manager.
 */
using System.Diagnostics;
using Belvara.UI.Models.Path;

namespace Belvara.UI.UiServices;

public class PathUiService
{
    /// <summary>
    /// For example, relative to "/a/b", the absolute path "/a/b/c/d.txt" gives "c/d.txt".
    /// </summary>
    public string GetRelativePath(RelativePathModel model) => Path.GetRelativePath(model.RelativeTo, model.AbsolutePath);

    public string[] GetRelativePaths(RelativePathsModel model) =>
        model.AbsolutePaths.Select(x => Path.GetRelativePath(model.RelativeTo, x)).ToArray();

    public void OpenInFileManager(OpenFileManagerModel model)
    {
        // Windows Explorer's /select argument opens the parent folder with the item highlighted.
        if (OperatingSystem.IsWindows())
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "explorer",
                Arguments = $"/select, \"{model.Path}\"",
            });
        }
        else if (OperatingSystem.IsMacOS())
        {
            var processStartInfo = new ProcessStartInfo
            {
                FileName = "open",
                ArgumentList = { model.Path },
            };
            // For a file, "-R" makes open reveal it in Finder. A directory is simply opened.
            if (!model.IsDirectory) processStartInfo.ArgumentList.Insert(0, "-R");
            Process.Start(processStartInfo);
        }
        else
        {
            // xdg-open would launch a file, so for a file the path becomes its parent folder. This
            // change is written back into the caller's model.
            if (!model.IsDirectory) model.Path = Path.GetDirectoryName(model.Path)!;
            Process.Start(new ProcessStartInfo
            {
                FileName = "xdg-open",
                ArgumentList = { model.Path },
            });
        }
    }
}
