/*
 * Keeps an operation's script in a separate .js file next to its .krop file. Script.Src holds the
 * path relative to the operation, and Script.Content holds the text only while in memory.
 * OperationStorage calls these methods around its own file work: StoreScript before the operation
 * JSON is written, and MoveScript and DuplicateScript before the .krop file is moved or copied. A
 * true result from MoveScript or DuplicateScript tells OperationStorage to store the target
 * operation again.
 */
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;

namespace Belvara.Data;

public class OperationScriptStorage
{
    private readonly IFileService _files;

    public OperationScriptStorage(IFileService files)
    {
        _files = files;
    }

    internal async Task LoadScript(IOperationWithDetail operation)
    {
        // Without a Src there is no file to read, and Content is left unchanged.
        if (operation.Script?.Src == null) return;

        operation.Script.Content = await _files.ReadText(operation.ToAbsPath(operation.Script.Src));
    }

    internal async Task StoreScript(IOperationWithDetail operation)
    {
        if (operation.Script == null) return;

        this.EnsureScriptSrc(operation);
        // Blank content removes both the file and the Script entry. Otherwise the text is written
        // and Content cleared, and because StoreOperationDetail writes the JSON after this call,
        // the JSON carries only Src.
        if (string.IsNullOrWhiteSpace(operation.Script.Content))
        {
            _files.DeleteFileIfExists(operation.ToAbsPath(operation.Script.Src));
            operation.Script = null;
        }
        else
        {
            await _files.WriteText(operation.ToAbsPath(operation.Script.Src), operation.Script.Content);
            operation.Script.Content = null;
        }
    }

    internal void DeleteScript(IOperationWithDetail operation)
    {
        if (operation.Script?.Src != null)
        {
            _files.DeleteFileIfExists(operation.ToAbsPath(operation.Script.Src));
        }
    }

    internal bool DuplicateScript(IOperationWithDetail sourceOperation, IOperationWithDetail targetOperation)
    {
        // Both operations need a script Src; otherwise nothing is copied and the caller is told no
        // store is needed.
        if (sourceOperation.Script?.Src is not { } sourceScriptSrc
            || targetOperation.Script?.Src is not { } targetScriptSrc) return false;

        string sourceScriptPath = sourceOperation.ToAbsPath(sourceScriptSrc);
        string targetScriptPath = targetOperation.ToAbsPath(targetScriptSrc);

        // When both Srcs resolve to the same file, the copy would target the source itself. The
        // target's Src is therefore cleared and rebuilt from the target operation's own path.
        if (sourceScriptPath.Equals(targetScriptPath, StringComparison.Ordinal))
        {
            targetOperation.Script.Src = null;
            this.EnsureScriptSrc(targetOperation);

            targetScriptPath = targetOperation.ToAbsPath(targetOperation.Script.Src);
        }

        _files.Copy(sourceScriptPath, targetScriptPath);

        return true;
    }

    internal bool MoveScript(IOperationWithDetail oldOperation, IOperationWithDetail newOperation)
    {
        if (oldOperation.Script?.Src is not { } oldScriptSrc ||
            newOperation.Script?.Src is null)
            return false;

        // The moved script is renamed after the new operation file, whatever the previous Src was:
        // an operation named b gets b.js.
        string newScriptSrc = newOperation.GetFileNameWithoutExtension() + ".js";
        newOperation.Script.Src = newScriptSrc;

        _files.Move(
            oldOperation.ToAbsPath(oldScriptSrc),
            newOperation.ToAbsPath(newScriptSrc));

        return true;
    }

    private void EnsureScriptSrc(IOperationWithDetail operation)
    {
        if (operation.Script == null) return;

        // For /p/x/op.krop this gives /p/x/op.js, stored relative to the operation; an existing
        // Src is kept as is.
        string operationFilePath = operation.Path.Replace(".krop", ".js", StringComparison.InvariantCulture);

        operation.Script.Src ??= operation.ToRelPath(operationFilePath);
    }
}
