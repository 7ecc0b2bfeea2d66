/*
 * Saves an HTTP response body to a new data file and reports where it went. Process reads the body
 * in fixed-size chunks, writes each chunk to the file and counts its bytes. When the parsed
 * content type is an event stream, it also passes each chunk to a server-sent events processor.
 * The result carries the file's relative location, with an extension chosen from the raw content
 * type, the byte count and the response file name taken from the headers.
 */
using System.IO.Abstractions;
using Belvara.Core.Api.Utils;
using Belvara.Rest.Core.Operations.ResponseFormatters;
using Belvara.Rest.Core.Tracing;
using Belvara.Rest.Core.Utils;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Core.Invoker.ResponseProcessors;

/// <summary>
/// Streams the response body into a data file and, for server-sent events, passes each chunk on
/// as it arrives.
/// </summary>
public class RestResponseProcessor
{
    private const string ResponsesSubDirectory = "rest-responses";
    private const int BufferSize = 16384;

    private readonly IDataPathProvider _dataPathProvider;
    private readonly IFileSystem _fileSystem;
    private readonly ResponseFormatter _responseFormatter;

    public RestResponseProcessor(IDataPathProvider dataPathProvider, IFileSystem fileSystem, ResponseFormatter responseFormatter)
    {
        _dataPathProvider = dataPathProvider;
        _fileSystem = fileSystem;
        _responseFormatter = responseFormatter;
    }

    public async Task<RestResponseMessage> Process(HttpResponseMessage response, RestInvokerOptions options, DateTime started, RestResponseHeaders headers)
    {
        // The data path has no extension. The same extension is appended to both the absolute and
        // the relative path, so Location names the file that was written.
        var (absolutePath, relativePath) = _dataPathProvider.GetDataFilePath(ResponsesSubDirectory);
        var extension = RestContentTypeMapper.GetFileNameExtension(headers.ContentType.Raw);

        RestTracing.Log.ResponseContentStart();
        long size = 0;
        // The body and file streams are declared inside this block, so they are disposed before
        // the events processor when the block ends.
        await using (var eventsProcessor = headers.ContentType.Parsed == RestResponseContentType.TextEventStream
                         ? new RestServerSentEventsProcessor(options.OnMessage, options.ScriptApi, started, _responseFormatter)
                         : null)
        {
            await using var body = await response.Content.ReadAsStreamAsync(options.CancellationToken);
            await using var file = _fileSystem.File.Create(absolutePath + extension);
            var buffer = new byte[BufferSize];
            int read;
            // Each Append is awaited before the next read reuses the buffer, and only the bytes
            // just read are passed on.
            while ((read = await body.ReadAsync(buffer, options.CancellationToken)) > 0)
            {
                await file.WriteAsync(buffer.AsMemory(0, read), options.CancellationToken);
                size += read;
                if (eventsProcessor != null)
                {
                    await eventsProcessor.Append(buffer.AsMemory(0, read));
                }
            }
        }

        // Size is the total number of bytes read from the content stream.
        RestTracing.Log.ResponseContentStop(size);

        return new RestResponseMessage
        {
            Location = relativePath + extension,
            Size = size,
            ResponseFileName = headers.ResponseFileName,
        };
    }
}
