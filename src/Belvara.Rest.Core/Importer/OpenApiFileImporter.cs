/*
 * Imports an OpenAPI document from a file in the active project. RenderOptions renders the path as
 * a template and then expands it, working on ShallowCopy's result rather than the given options.
 * The base class hashes the rendered options and, on a cache miss, calls ImportOpenApiDocument.
 * That method resolves the path against the active project and parses the file. Any failure to
 * open or parse the file is rethrown with the absolute path attached.
 */
using Belvara.Common.Cryptography;
using Belvara.Core.Api.Cache;
using Belvara.Core.Api.Projects;
using Belvara.Core.Api.Templating;
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Rest.Core.Exceptions;
using Belvara.Rest.Data.Models.Importer;
using Microsoft.IO;
using Microsoft.OpenApi.Readers;
using System.IO.Abstractions;

namespace Belvara.Rest.Core.Importer;

public class OpenApiFileImporter : BaseOpenApiImporter<OpenApiFileImporterOptions>
{
    private readonly ITemplateService _templateService;
    private readonly IPathProvider _pathProvider;
    private readonly IProjectAccessor _projectAccessor;

    /// <summary>
    /// Resolves local $ref references while reading the file.
    /// </summary>
    private readonly OpenApiStreamReader _openApiReader = new(new OpenApiReaderSettings { ReferenceResolution = ReferenceResolutionSetting.ResolveLocalReferences });

    public OpenApiFileImporter(
        ICacheService cacheService,
        ITemplateService templateService,
        IPathProvider pathProvider,
        RestRegistryAccessor restRegistryAccessor,
        IProjectAccessor projectAccessor,
        RecyclableMemoryStreamManager memoryStreamPool,
        IFileSystem fileSystem)
        : base(cacheService, restRegistryAccessor, pathProvider, memoryStreamPool, fileSystem)
    {
        _templateService = templateService;
        _pathProvider = pathProvider;
        _projectAccessor = projectAccessor;
    }

    public override string Name => "OpenApiFileImporter";
    public override string CacheType => "rest-openapi-file-importer";

    protected override async Task<OpenApiFileImporterOptions> RenderOptions(OpenApiFileImporterOptions options)
    {
        using var templateContext = _templateService.NewContext();

        var renderedOptions = options.ShallowCopy();
        // Rendering comes before expansion, so a template may produce a path that ExpandPath then
        // turns into a full one.
        renderedOptions.Path = await templateContext.Render(renderedOptions.Path);
        renderedOptions.Path = _pathProvider.ExpandPath(renderedOptions.Path);
        return renderedOptions;
    }

    /// <summary>
    /// The key covers the stream id, the path and the file's last write time, so editing the file
    /// at the same path gives a new key.
    /// </summary>
    protected override string ComputeCacheKey(Guid importStreamId, OpenApiFileImporterOptions options)
    {
        using var hash = new HashBuilder();
        hash.Append(importStreamId);
        hash.Append(options.Path);
        // The rendered path goes into the hash as written, but the timestamp comes from the path
        // resolved against the active project.
        var absPath = _projectAccessor.ActiveProject.ToAbsPath(options.Path);
        hash.Append(FileSystem.File.GetLastWriteTimeUtc(absPath).Ticks.ToString());
        return hash.BuildAndReset();
    }

    protected override async Task<Microsoft.OpenApi.Models.OpenApiDocument?> ImportOpenApiDocument(OpenApiFileImporterOptions options)
    {
        var path = _projectAccessor.ActiveProject.ToAbsPath(options.Path);

        ReadResult result;
        try
        {
            await using var reader = FileSystem.File.OpenRead(path);
            result = await _openApiReader.ReadAsync(reader);
        }
        catch (Exception ex)
        {
            // Any exception from opening or parsing, including a missing file, is wrapped together
            // with the absolute path.
            throw new OpenApiDocumentImportException(path, ex);
        }

        // A parse that yields no document throws with the diagnostics, so this method does not
        // return null.
        return result.OpenApiDocument
               ?? throw new InvalidOpenApiDocumentException(path, result.OpenApiDiagnostic);
    }
}
