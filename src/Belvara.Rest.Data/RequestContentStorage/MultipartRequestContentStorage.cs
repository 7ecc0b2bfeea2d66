/*
 * Keeps multipart request bodies inline but puts each text part in its own file beside the
 * operation. On write, text parts go to numbered part files, their content is cleared and the file
 * names are recorded. The set of absolute paths is returned so that the operation hook keeps those
 * files. On read, content is loaded back from those files and the file reference is dropped. File
 * parts only get their path separators and relative paths adjusted.
 */
using System.Threading.Tasks;
using Belvara.Common.Utils;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.RequestContent;

namespace Belvara.Rest.Data.RequestContentStorage;

public class MultipartRequestContentStorage(IFileService fileService)
    : InlineRequestContentStorage<MultipartRequestContent>
{
    private const string RestMultipartSuffix = "-request-part-";
    private const string RestMultipartFileExtension = "txt";

    public override RestRequestContentType RequestContentType { get; } = RestRequestContentType.Multipart;

    protected override async Task AdjustReadContent(
        MultipartRequestContent requestContent,
        IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        foreach (var entry in requestContent.Entries)
        {
            if (entry.FileContent is not null)
            {
                entry.FileContent.Path = PathUtils.ConvertToOsSpecificPathSeparators(entry.FileContent.Path);
            }
            else if (entry.TextContent is { FilePath: not null } textContent)
            {
                var textContentPath = operation.ToAbsPath(textContent.FilePath);
                textContent.Content = await fileService.ReadText(textContentPath);
                // Clearing FilePath leaves the entry as plain inline text, the same form it had
                // before saving.
                textContent.FilePath = null;
            }
        }
    }

    protected override async Task<HashSet<string>> AdjustWriteContent(MultipartRequestContent requestContent,
        IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        // Only text entries are counted, so file entries leave no gaps in the part numbering.
        var textEntryIndex = 0;
        var storedPaths = new HashSet<string>();

        foreach (var entry in requestContent.Entries)
        {
            if (entry.FileContent is not null)
            {
                entry.FileContent.Path = PathUtils.NormalizePathSeparators(entry.FileContent.Path);
            }
            else if (entry.TextContent is not null)
            {
                // For an operation whose file name without extension is get-user, the first text
                // entry gets get-user-request-part-1.txt and the second gets
                // get-user-request-part-2.txt.
                entry.TextContent.FilePath = BuildPartFileName(operation, textEntryIndex);

                var absPath = operation.ToAbsPath(entry.TextContent.FilePath);
                // A null Content is written as an empty file. Content is then cleared, so the text
                // is kept only in the part file.
                await fileService.WriteText(absPath, entry.TextContent.Content ?? string.Empty);
                storedPaths.Add(absPath);
                entry.TextContent.Content = null;

                textEntryIndex++;
            }
        }

        return storedPaths;
    }

    protected override bool AdjustContentAfterMoveOrDuplication(
        MultipartRequestContent requestContent,
        IFileNode oldOperation,
        IFileNode newOperation)
    {
        var adjusted = false;

        foreach (var entry in requestContent.Entries)
        {
            if (entry.Type == MultipartRequestContentType.File)
            {
                if (!TryAdjustRelativePath(entry.FileContent?.Path, oldOperation, newOperation,
                        out var newRelativePath))
                {
                    continue;
                }

                entry.FileContent!.Path = newRelativePath;
                adjusted = true;
            }
            else
            {
                // Any entry that is not a file entry makes the method report a change.
                adjusted = true;
            }
        }

        return adjusted;
    }

    internal static string BuildPartFileName(IOperationWithDetail<RestOperationDetail, RestRequest> operation, int index)
    {
        return $"{operation.GetFileNameWithoutExtension()}{RestMultipartSuffix}{index + 1}.{RestMultipartFileExtension}";
    }
}
