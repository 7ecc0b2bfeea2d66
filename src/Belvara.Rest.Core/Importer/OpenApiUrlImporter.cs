/*
 * Imports an OpenAPI document from a URL by overriding the hooks of BaseOpenApiImporter.
 * RenderOptions renders the URL template. ComputeCacheKey hashes the fields that identify one
 * download. ImportOpenApiDocument fetches the document over HTTP with the configured auth and
 * parses it. Failures reach the caller as the importer's own exception types, and where each is
 * raised decides whether it is wrapped.
 */
using Belvara.Common.Cryptography;
using Belvara.Core.Api.Auth;
using Belvara.Core.Api.Cache;
using Belvara.Core.Api.Templating;
using Belvara.Data.Api.FileSystem;
using Belvara.Rest.Core.Exceptions;
using Belvara.Rest.Core.Invoker;
using Belvara.Rest.Data.Models.Importer;
using Microsoft.IO;
using Microsoft.OpenApi.Models;
using Microsoft.OpenApi.Readers;
using System.IO.Abstractions;

namespace Belvara.Rest.Core.Importer;

public class OpenApiUrlImporter : BaseOpenApiImporter<OpenApiUrlImporterOptions>
{
    private readonly ITemplateService _templateService;
    private readonly RestHttpClientBuilder _httpClientBuilder;
    private readonly IAuthProvider _authProvider;

    /// <summary>
    /// One reader is kept for each importer. It resolves local references only, so references into
    /// other documents are not loaded.
    /// </summary>
    private readonly OpenApiStreamReader _openApiReader = new(new OpenApiReaderSettings { ReferenceResolution = ReferenceResolutionSetting.ResolveLocalReferences });

    public OpenApiUrlImporter(
        ICacheService cacheService,
        ITemplateService templateService,
        IPathProvider pathProvider,
        RestRegistryAccessor restRegistryAccessor,
        RestHttpClientBuilder httpClientBuilder,
        IAuthProvider authProvider,
        RecyclableMemoryStreamManager memoryStreamPool,
        IFileSystem fileSystem)
        : base(cacheService, restRegistryAccessor, pathProvider, memoryStreamPool, fileSystem)
    {
        _templateService = templateService;
        _httpClientBuilder = httpClientBuilder;
        _authProvider = authProvider;
    }

    public override string Name => "OpenApiUrlImporter";
    public override string CacheType => "rest-openapi-url-importer";

    protected override async Task<OpenApiUrlImporterOptions> RenderOptions(OpenApiUrlImporterOptions options)
    {
        // The template context is disposed when the method returns.
        using var templateContext = _templateService.NewContext();

        // Only Url is rendered, and only on the copy returned by ShallowCopy.
        var renderedOptions = options.ShallowCopy();
        renderedOptions.Url = await templateContext.Render(renderedOptions.Url);
        return renderedOptions;
    }

    protected override string ComputeCacheKey(Guid importStreamId, OpenApiUrlImporterOptions options)
    {
        // The key covers the import stream, URL, auth id and certificate-validation flag. Options
        // outside these do not change it, so two imports that differ only there share a cache
        // entry.
        using var hash = new HashBuilder();
        hash.Append(importStreamId);
        hash.Append(options.Url);
        hash.Append(options.AuthId);
        hash.Append(options.DisableServerCertificateValidation.ToString());
        return hash.BuildAndReset();
    }

    protected override async Task<OpenApiDocument?> ImportOpenApiDocument(OpenApiUrlImporterOptions options)
    {
        // The auth state is fetched outside the try, so an auth failure propagates as it is rather
        // than as OpenApiDocumentImportException.
        var authState = await _authProvider.GetValidAuthState(options.AuthId, CancellationToken.None);
        ReadResult result;
        try
        {
            using var httpClient = await _httpClientBuilder.CreateHttpClient(options, authState, null, false);
            using var request = new HttpRequestMessage(HttpMethod.Get, options.Url);
            // Only computed-value auth is added here, as a raw Authorization header.
            if (authState is { AuthType: AuthType.ComputedValue })
            {
                request.Headers.TryAddWithoutValidation("Authorization", authState.State.PrefixedAuthValue);
            }

            using var response = await httpClient.SendAsync(request);
            // A non-success status throws inside the try, so it is wrapped with the URL like any
            // other failure in this block.
            response.EnsureSuccessStatusCode();
            await using var stream = await response.Content.ReadAsStreamAsync();
            result = await _openApiReader.ReadAsync(stream);
        }
        catch (Exception ex)
        {
            throw new OpenApiDocumentImportException(options.Url, ex);
        }

        // A null document is thrown outside the try, so it reaches the caller as
        // InvalidOpenApiDocumentException listing the diagnostic errors, and is not wrapped again.
        return result.OpenApiDocument
               ?? throw new InvalidOpenApiDocumentException(options.Url, result.OpenApiDiagnostic);
    }
}
