/*
 * Stores a file-type request body inline in the operation and only rewrites its path. Separators
 * are normalized on write and made OS-specific on read, and the relative path is re-resolved when
 * the operation is moved or duplicated.
 */
using System.Threading.Tasks;
using Belvara.Common.Utils;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.RequestContent;

namespace Belvara.Rest.Data.RequestContentStorage;

public class FileRequestContentStorage : InlineRequestContentStorage<FileRequestContent>
{
    public override RestRequestContentType RequestContentType { get; } = RestRequestContentType.File;

    protected override Task<HashSet<string>> AdjustWriteContent(
        FileRequestContent requestContent,
        IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        // Separators are normalized before saving. The base call then returns an empty set, so no
        // stored files are reported.
        requestContent.Path = PathUtils.NormalizePathSeparators(requestContent.Path);

        return base.AdjustWriteContent(requestContent, operation);
    }

    protected override Task AdjustReadContent(
        FileRequestContent requestContent,
        IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        requestContent.Path = PathUtils.ConvertToOsSpecificPathSeparators(requestContent.Path);
        return base.AdjustReadContent(requestContent, operation);
    }

    protected override bool AdjustContentAfterMoveOrDuplication(
        FileRequestContent requestContent,
        IFileNode oldOperation,
        IFileNode newOperation)
    {
        // A false result, from an empty path, an unchanged path or a failed resolution, leaves
        // Path as it was.
        if (!TryAdjustRelativePath(requestContent.Path, oldOperation, newOperation, out var newRelativePath))
        {
            return false;
        }

        requestContent.Path = newRelativePath;
        return true;
    }
}
