/*
 * Sends a file from disk as the request body. From curl, the data argument is stored as the file
 * path, or an empty path if it is absent. At send time the path is template-rendered, expanded by
 * the path provider and made absolute against the operation before the file is opened as a stream.
 */
using Belvara.Common.Exceptions;
using Belvara.Core.Api.Templating;
using Belvara.Core.Curl;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.RequestContent;
using System;
using System.IO.Abstractions;
using System.Net.Http;
using System.Threading.Tasks;

namespace Belvara.Rest.Core.RequestContentConverter
{
    public class FileRequestContentConverter : IRequestContentConverter
    {
        private readonly ITemplateService _templateService;
        private readonly IPathProvider _pathProvider;
        private readonly IFileSystem _fileSystem;

        public FileRequestContentConverter(ITemplateService templateService, IPathProvider pathProvider, IFileSystem fileSystem)
        {
            _templateService = templateService;
            _pathProvider = pathProvider;
            _fileSystem = fileSystem;
        }

        public RestRequestContentType RequestContentType => RestRequestContentType.File;

        public object ParseCurl(CurlCliOptions command)
        {
            return new FileRequestContent { Path = command.Data ?? string.Empty };
        }

        public async Task<HttpContent> Convert(IOperationWithDetail<RestOperationDetail, RestRequest> operation, RestRequest request)
        {
            // Content must already be loaded as a FileRequestContent; any other type, or null, is
            // treated as not loaded.
            if (request.Content is not FileRequestContent content)
            {
                throw new InvalidOperationException("REST request content not loaded");
            }

            using var context = _templateService.NewContext();
            var path = await context.Render(content.Path);

            path = _pathProvider.ExpandPath(path);
            // Only the absolute-path step and the open are wrapped. A failure in either surfaces
            // as CannotReadFileException carrying the latest resolved path, while errors from
            // rendering or expansion propagate unchanged.
            try
            {
                path = operation.ToAbsPath(path);
                // The opened stream is handed to StreamContent, which disposes it when the content
                // is disposed.
                return new StreamContent(_fileSystem.File.OpenRead(path));
            }
            catch (Exception ex)
            {
                throw new CannotReadFileException(path, ex);
            }
        }
    }
}
