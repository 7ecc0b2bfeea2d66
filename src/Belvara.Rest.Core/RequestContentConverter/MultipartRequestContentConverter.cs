/*
 * Converts multipart/form-data request content in both directions. From curl, raw data is parsed
 * as a multipart body using the boundary and charset from the Content-Type header; otherwise the
 * form-field options become text entries. At send time each entry is rendered through one shared
 * template context and added to a MultipartFormDataContent. File entries are read from disk as
 * streams, and each part's Content-Type is set from its entry.
 */
using HttpMultipartParser;
using Belvara.Common.Exceptions;
using Belvara.Common.Extensions;
using Belvara.Core.Api.Templating;
using Belvara.Core.Curl;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Rest.Core.Exceptions;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.RequestContent;
using Microsoft.IO;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Belvara.Rest.Core.RequestContentConverter
{
    public class MultipartRequestContentConverter : IRequestContentConverter
    {
        /// <summary>
        /// Used as the boundary when the content has none of its own, for instance when it was
        /// built from form fields rather than parsed from a raw body.
        /// </summary>
        private const string DefaultMultipartBoundary = "X-BELVARA-MULTIPART-BOUNDARY";
        private const string BoundaryContentTypeParameterName = "boundary";

        private readonly ITemplateService _templateService;
        private readonly IPathProvider _pathProvider;
        private readonly RecyclableMemoryStreamManager _memoryStreamManager;
        private readonly IFileSystem _fileSystem;

        public MultipartRequestContentConverter(ITemplateService templateService, IPathProvider pathProvider, RecyclableMemoryStreamManager memoryStreamManager, IFileSystem fileSystem)
        {
            _templateService = templateService;
            _pathProvider = pathProvider;
            _memoryStreamManager = memoryStreamManager;
            _fileSystem = fileSystem;
        }

        public RestRequestContentType RequestContentType => RestRequestContentType.Multipart;

        public object ParseCurl(CurlCliOptions command)
        {
            // Raw data takes priority: when it is present, the form-field options are not read at
            // all.
            if (command.DataRaw != null)
            {
                return ParseRaw(command.Headers.ContentType, command.DataRaw);
            }

            var request = new MultipartRequestContent();

            if (command.FormFields != null)
            {
                // Each option is split at its first '=', and the text after it becomes a raw text
                // entry. Plain form fields are added before form-field strings, so that order is
                // kept in the request.
                foreach (var (key, value) in command.FormFields.Select(x => x.SplitAtFirst('=')))
                {
                    request.Entries.Add(new MultipartRequestContentEntry
                    {
                        Name = key,
                        Type = MultipartRequestContentType.Raw,
                        TextContent = new MultipartTextContent
                        {
                            Content = value,
                        },
                    });
                }
            }

            if (command.FormFieldStrings != null)
            {
                foreach (var (key, value) in command.FormFieldStrings.Select(x => x.SplitAtFirst('=')))
                {
                    request.Entries.Add(new MultipartRequestContentEntry
                    {
                        Name = key,
                        Type = MultipartRequestContentType.Raw,
                        TextContent = new MultipartTextContent
                        {
                            Content = value,
                        },
                    });
                }
            }

            return request;
        }

        public async Task<HttpContent> Convert(IOperationWithDetail<RestOperationDetail, RestRequest> operation, RestRequest request)
        {
            if (request.Content is not MultipartRequestContent content)
            {
                throw new InvalidOperationException("REST request content not loaded");
            }

            // A boundary parsed from raw curl data is reused, so the rebuilt body keeps the
            // original delimiter.
            var multipartContent = new MultipartFormDataContent(content.Boundary ?? DefaultMultipartBoundary);
            using var context = _templateService.NewContext();
            foreach (var entry in content.Entries)
            {
                // An empty or whitespace name aborts the whole conversion, even if earlier parts
                // were already added.
                if (string.IsNullOrWhiteSpace(entry.Name))
                {
                    throw new EmptyMultipartNameException();
                }

                // File content wins when an entry has both kinds. An entry with neither is skipped
                // without error.
                if (entry.FileContent is { } fileContent)
                {
                    var path = await context.Render(fileContent.Path);
                    // Expansion runs outside the try block, so its failures are not wrapped in
                    // CannotReadFileException.
                    path = _pathProvider.ExpandPath(path);
                    StreamContent streamContent;
                    try
                    {
                        path = operation.ToAbsPath(path);
                        streamContent = new StreamContent(_fileSystem.File.OpenRead(path));
                    }
                    catch (Exception ex)
                    {
                        throw new CannotReadFileException(path, ex);
                    }

                    AddContentType(streamContent, entry);

                    // The part's file name is taken from the resolved absolute path, so only its
                    // last segment is sent.
                    multipartContent.Add(streamContent, entry.Name, _fileSystem.Path.GetFileName(path));
                }
                else if (entry.TextContent is { } textContent)
                {
                    // Null text is sent as an empty part rather than dropped.
                    var stringContent = new StringContent(await context.Render(textContent.Content ?? string.Empty));
                    AddContentType(stringContent, entry);
                    multipartContent.Add(stringContent, entry.Name);
                }
            }

            return multipartContent;
        }

        /// <summary>
        /// A blank content type removes the header that StringContent adds by default, so the part
        /// is sent without one. Otherwise the value replaces the default, added unvalidated to allow
        /// non-standard types.
        /// </summary>
        private void AddContentType(HttpContent httpContent, MultipartRequestContentEntry entry)
        {
            if (string.IsNullOrWhiteSpace(entry.ContentType))
            {
                httpContent.Headers.ContentType = null;
            }
            else
            {
                httpContent.Headers.Remove("Content-Type");
                httpContent.Headers.TryAddWithoutValidation("Content-Type", entry.ContentType);
            }
        }

        private MultipartRequestContent ParseRaw(MediaTypeHeaderValue contentType, string content)
        {
            // The parser reads from a stream, so the content is written into a MemoryStream first
            using var contentAsStream = _memoryStreamManager.GetStream();
            // Disposing the writer flushes its buffer into the stream, and leaveOpen keeps the
            // stream usable for parsing.
            using (var writer = new StreamWriter(contentAsStream, leaveOpen: true))
            {
                writer.Write(content);
            }

            // Writing left the position at the end; rewinding lets the parser read from the start.
            contentAsStream.Position = 0;

            var multipartContent = new MultipartRequestContent();
            // The boundary parameter name is matched case-insensitively, so "Boundary=abc" and
            // "boundary=abc" both give "abc". Without a Content-Type or this parameter the
            // boundary is null, and Convert later falls back to the default boundary.
            multipartContent.Boundary = contentType?.Parameters.FirstOrDefault(x => BoundaryContentTypeParameterName.Equals(x.Name, StringComparison.OrdinalIgnoreCase))?.Value;

            // A charset parameter selects the text encoding; otherwise null is passed to the
            // parser.
            var encoding = contentType?.CharSet != null ? Encoding.GetEncoding(contentType.CharSet) : null;
            var parsedData = MultipartFormDataParser.Parse(contentAsStream, multipartContent.Boundary, encoding, 4096);

            // All text parameters are added before all files, so the original part order is lost
            // when the two kinds are interleaved.
            foreach (var parameter in parsedData.Parameters)
            {
                multipartContent.Entries.Add(new MultipartRequestContentEntry
                {
                    Name = parameter.Name,
                    Type = MultipartRequestContentType.Raw,
                    TextContent = new MultipartTextContent
                    {
                        Content = parameter.Data,
                    },
                });
            }

            // Only the uploaded file name is kept, as the entry's path, and the file bytes from
            // the raw body are not stored. Convert later reads a file by that name from disk.
            foreach (var file in parsedData.Files)
            {
                multipartContent.Entries.Add(new MultipartRequestContentEntry
                {
                    Name = file.Name,
                    Type = MultipartRequestContentType.File,
                    FileContent = new MultipartFileContent
                    {
                        Path = file.FileName,
                    },
                });
            }

            return multipartContent;
        }
    }
}
