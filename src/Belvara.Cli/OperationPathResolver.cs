/*
 * Turns operation paths and globs into a sorted list of operation files under a project directory,
 * with no file listed twice. An entry can be an exclude glob starting with '!', an include glob
 * containing '*', or a plain path. A plain path is either scanned as a directory or taken as a
 * file, with or without its extension. Plain paths are added directly, while globs go into a
 * Matcher that is evaluated once against the project directory at the end.
 */
using System.IO.Abstractions;
using Belvara.Cli.Api.Exceptions;
using Belvara.Common;
using Microsoft.Extensions.FileSystemGlobbing;

namespace Belvara.Cli;

public class OperationPathResolver
{
    private const char ExcludePrefix = '!';
    private readonly IFileSystem _fileSystem;

    public OperationPathResolver(IFileSystem fileSystem) => _fileSystem = fileSystem;

    public IEnumerable<string> Resolve(IEnumerable<string> operationPathGlobs,
        string absoluteProjectDirectory,
        string fileExtension)
    {
        var paths = new List<string>();
        var matcher = new Matcher();

        foreach (var operationPathGlob in operationPathGlobs)
        {
            // Excludes are fed only to the matcher, so they filter glob results but not
            // directories or files added by path. Each exclude is added both bare and with the
            // extension.
            if (operationPathGlob.StartsWith(ExcludePrefix))
            {
                var exclude = operationPathGlob[1..];
                exclude = ReplaceWellKnownGlobs(exclude);

                matcher.AddExclude(exclude);
                matcher.AddExclude(exclude + fileExtension);
                continue;
            }

            var localOperationPathGlob = ReplaceWellKnownGlobs(operationPathGlob);

            if (localOperationPathGlob.Contains('*'))
            {
                matcher.AddInclude(localOperationPathGlob);
                matcher.AddInclude(localOperationPathGlob + fileExtension);
            }

            var absoluteOperationPath = _fileSystem.Path.GetFullPath(localOperationPathGlob, absoluteProjectDirectory);
            // An entry that resolves outside the project directory aborts the whole call with the
            // user-input exit code.
            if (!absoluteOperationPath.StartsWith(absoluteProjectDirectory, StringComparison.Ordinal))
            {
                throw new BelvaraCliException("Operation path is not within the project path.",
                    ExitCodes.CliUserInputIncorrect, false);
            }

            if (_fileSystem.Directory.Exists(absoluteOperationPath))
            {
                paths.AddRange(_fileSystem.Directory.EnumerateFiles(absoluteOperationPath, $"*{fileExtension}",
                    SearchOption.AllDirectories));
            }
            else if (_fileSystem.File.Exists(absoluteOperationPath))
            {
                paths.Add(absoluteOperationPath);
            }
            else
            {
                absoluteOperationPath = $"{absoluteOperationPath}{fileExtension}";
                if (_fileSystem.File.Exists(absoluteOperationPath))
                    paths.Add(absoluteOperationPath);
            }
        }

        var globMatches = matcher
            .GetResultsInFullPath(absoluteProjectDirectory)
            .Where(path =>
                _fileSystem.File.Exists(path)
                && fileExtension.Equals(Path.GetExtension(path), StringComparison.OrdinalIgnoreCase));
        paths.AddRange(globMatches);

        // Distinct drops a file named both by path and by glob, and OrderBy sorts with the default
        // string comparer.
        return paths.Distinct().OrderBy(x => x);
    }

    private static string ReplaceWellKnownGlobs(string pattern)
    {
        return pattern == "." ? "**" : pattern;
    }
}
