/*
 * Reads, formats and exports stored response bodies, addressed by locations relative to the data
 * directory that IDataPathProvider turns into absolute paths. Formatting goes to the
 * IFormattedResponseLoader registered for the content type. With no such loader, or when loading
 * fails, the raw text is returned instead. Saving either copies the stored file or writes the
 * formatted text.
 */
using Belvara.Core.Api.Utils;
using Belvara.Data.Api.FileSystem;
using Belvara.Rest.Core.Models;
using Belvara.Rest.Core.Operations.ResponseLoader;
using Belvara.Rest.Data.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Belvara.Rest.Core.Operations;

public class RestResponseLoader
{
    private readonly ILogger<RestResponseLoader> _logger;
    private readonly IFileService _fileService;
    private readonly IDataPathProvider _dataPathProvider;
    private readonly Dictionary<RestResponseContentType, IFormattedResponseLoader> _responseLoadersByContentType;

    public RestResponseLoader(
        ILogger<RestResponseLoader> logger,
        IFileService fileService,
        IEnumerable<IFormattedResponseLoader> formattedResponseLoaders,
        IDataPathProvider dataPathProvider)
    {
        _logger = logger;
        _fileService = fileService;
        _dataPathProvider = dataPathProvider;
        // Keyed by each loader's ContentType; two loaders for the same type make the constructor
        // throw.
        _responseLoadersByContentType = formattedResponseLoaders.ToDictionary(x => x.ContentType, x => x);
    }

    public bool ResponseExists(string location)
    {
        return _fileService.Exists(_dataPathProvider.RelativeDataPathToAbsolute(location));
    }

    /// <summary>
    /// A missing file or directory yields null; any other read error propagates to the caller.
    /// </summary>
    public async Task<string?> LoadRawResponse(string location)
    {
        try
        {
            return await _fileService.ReadText(_dataPathProvider.RelativeDataPathToAbsolute(location));
        }
        catch (Exception e) when (e is DirectoryNotFoundException or FileNotFoundException)
        {
            return null;
        }
    }

    public async Task<string?> LoadFormattedResponse(string location, RestResponseContentType contentType)
    {
        if (!_responseLoadersByContentType.TryGetValue(contentType, out var responseLoader))
        {
            // Content types with no registered loader are returned as the unformatted stored text.
            return await LoadRawResponse(location);
        }

        try
        {
            return await responseLoader.LoadFormattedResponse(_dataPathProvider.RelativeDataPathToAbsolute(location));
        }
        catch (Exception e)
        {
            // Any loader failure, such as content that does not parse, is logged and answered with
            // the raw text instead.
            _logger.LogWarning(e, "Failed to load formatted response from {Path} for {ContentType}",
                location, contentType);
            return await LoadRawResponse(location);
        }
    }

    public async Task SaveResponseToFile(string responseLocation, string fileLocation, RestResponseContentType contentType, RestResponseFormat format)
    {
        // Raw format or an unsupported type copies the stored file byte for byte instead of
        // reading it as text.
        if (format == RestResponseFormat.Raw || !_responseLoadersByContentType.ContainsKey(contentType))
        {
            _fileService.Copy(_dataPathProvider.RelativeDataPathToAbsolute(responseLocation), fileLocation);
            return;
        }

        // Because LoadFormattedResponse falls back to raw text, a response that fails to format is
        // still written, just unformatted.
        var content = await LoadFormattedResponse(responseLocation, contentType);
        // Null means the stored response file or its directory is missing, so no output file is
        // created.
        if (content != null)
        {
            await _fileService.WriteText(fileLocation, content);
        }
    }
}
