/*
 * Reads a response body from a file on demand and caches each form after its first read. Text and
 * byte reads both check the response size against the limit first and throw
 * ResponseTooLargeException when it is exceeded.
 */
using System.IO.Abstractions;
using Belvara.Core.Api.Scripting;
using Belvara.Rest.Core.Exceptions;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Scripting;

public partial class RestScriptResponseContentLoader
{
    private readonly IFileSystem _fileSystem;
    private readonly string _contentLocation;
    private readonly IInvokerScriptApi _scriptApi;
    private readonly RestResponseContentTypeInfo _contentType;
    private readonly RestResponseMessage _response;
    private readonly long _maxResponseSize;

    private object? _content;
    private string? _textContent;
    private dynamic? _byteContent;

    public RestScriptResponseContentLoader(IFileSystem fileSystem, string contentLocation, IInvokerScriptApi scriptApi,
        RestResponseContentTypeInfo contentType, RestResponseMessage response, long maxResponseSize)
    {
        _fileSystem = fileSystem;
        _contentLocation = contentLocation;
        _scriptApi = scriptApi;
        _contentType = contentType;
        _response = response;
        _maxResponseSize = maxResponseSize;
    }

    internal object LoadByteContent()
    {
        // A cached value is returned without checking the size again. A failed check caches
        // nothing, so every later call throws again.
        if (_byteContent != null)
            return _byteContent;

        EnsureSmallResponseSize();

        var fileBytes = _fileSystem.File.ReadAllBytes(_contentLocation);
        // The cached value is what CreateScriptByteArray returns, not the array read from disk.
        return _byteContent = _scriptApi.CreateScriptByteArray(fileBytes);
    }

    internal string LoadTextContent()
    {
        if (_textContent != null)
            return _textContent;

        EnsureSmallResponseSize();

        return _textContent = _fileSystem.File.ReadAllText(_contentLocation);
    }

    private void EnsureSmallResponseSize()
    {
        // Only strictly larger sizes fail: with a limit of 1000, a size of 1000 passes and 1001
        // throws.
        if (_response.Size > _maxResponseSize)
        {
            throw new ResponseTooLargeException(_response.Size, _maxResponseSize);
        }
    }
}
