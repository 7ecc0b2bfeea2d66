/*
 * Holds a file's old and new absolute paths together with each one converted to a project-relative
 * path by the given project when the object is built.
 */
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.Models;

namespace Belvara.Core.Operations;

public class MoveInformation
{
    internal MoveInformation(string oldPath, string newPath, IProject proj)
    {
        OldPath = oldPath;
        OldProjectRelativePath = proj.ToRelPath(oldPath);

        NewPath = newPath;
        NewProjectRelativePath = proj.ToRelPath(newPath);
    }

    public string OldPath { get; }
    public string OldProjectRelativePath { get; }

    public string NewPath { get; }
    public string NewProjectRelativePath { get; }
}
