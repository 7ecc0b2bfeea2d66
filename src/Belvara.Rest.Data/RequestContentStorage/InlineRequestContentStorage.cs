/*
 * Base for request bodies that live inside the operation data instead of in a separate request
 * file. Each public entry point first turns request.Content into T, accepting an existing T or a
 * JsonElement, and then calls a virtual hook that subclasses override. The default hooks do
 * nothing, report no stored files and report no change after a move. Write and read assign the
 * typed object back to request.Content.
 */
using System.Text.Json;
using Belvara.Common.Utils;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Data.RequestContentStorage;

public abstract class InlineRequestContentStorage<T> : IRequestContentStorage
{
    public abstract RestRequestContentType RequestContentType { get; }
    /// <summary>
    /// It has no setter or initializer, so it stays null. The operation hook therefore gives these
    /// requests no request file.
    /// </summary>
    public string? FileExtension { get; }

    public async Task<HashSet<string>> WriteContent(
        RestRequest request,
        IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        var requestContent = DeserializeContent(request.Content);
        var changedFilePaths = await AdjustWriteContent(requestContent, operation);

        // A JsonElement was replaced by a newly deserialized object, so its adjustments would be
        // lost without this assignment.
        request.Content = requestContent;
        return changedFilePaths;
    }

    public async Task ReadContent(
        RestRequest request,
        IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        var requestContent = DeserializeContent(request.Content);
        await AdjustReadContent(requestContent, operation);

        request.Content = requestContent;
    }

    public bool AdjustContentAfterMoveOrDuplication(
        RestRequest request,
        IFileNode oldOperation,
        IFileNode newOperation)
    {
        var requestContent = DeserializeContent(request.Content);
        return AdjustContentAfterMoveOrDuplication(requestContent, oldOperation, newOperation);
    }

    protected virtual bool AdjustContentAfterMoveOrDuplication(
        T requestContent,
        IFileNode oldOperation,
        IFileNode newOperation)
    {
        return false;
    }

    protected virtual Task AdjustReadContent(T requestContent, IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        return Task.CompletedTask;
    }

    protected virtual Task<HashSet<string>> AdjustWriteContent(
        T requestContent,
        IOperationWithDetail<RestOperationDetail, RestRequest> operation)
    {
        return Task.FromResult(new HashSet<string>());
    }

    /// <summary>
    /// Resolves the path against the old operation into an absolute path, then makes it relative to
    /// the new operation. A path that resolves to the same relative form from both operations
    /// yields false. Null or empty input yields false with newRelativePath set to empty. A null
    /// operation throws inside the try and is also reported as false.
    /// </summary>
    protected bool TryAdjustRelativePath(
        string? oldRelativePath,
        IFileNode? oldOperation,
        IFileNode? newOperation,
        out string newRelativePath)
    {
        newRelativePath = oldRelativePath ?? string.Empty;
        if (string.IsNullOrEmpty(oldRelativePath))
        {
            return false;
        }

        try
        {
            var oldAbsolutePath = oldOperation!.ToAbsPath(oldRelativePath);
            newRelativePath = newOperation!.ToRelPath(oldAbsolutePath);

            return newRelativePath != oldRelativePath;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private T DeserializeContent(object? requestContent)
    {
        return requestContent switch
        {
            T typedRequestContent => typedRequestContent,
            JsonElement jsonElement => JsonUtil.Deserialize<T>(jsonElement),
            _ => throw new InvalidOperationException(
                $"Request content should be a JSON element or {typeof(T)}, but is {requestContent?.GetType()}")
        };
    }
}
