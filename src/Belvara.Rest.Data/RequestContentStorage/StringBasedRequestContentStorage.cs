/*
 * Base storage for text request bodies, from which the XML and YAML storages derive. WriteContent
 * resolves request.Location through operation.ToAbsPath and writes Content's string form there,
 * writing an empty file when Content is null. It then returns a set holding that single path.
 * ReadContent resolves the same path and loads the text into Content. Both methods throw
 * InvalidOperationException when Location is null. AdjustContentAfterMoveOrDuplication always
 * returns false and leaves the request untouched.
 */
using Belvara.Data.Api.Extensions;
using Belvara.Data.Api.FileSystem;
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Data.RequestContentStorage;

public abstract class StringBasedRequestContentStorage : IRequestContentStorage
{
	private readonly IFileService _fileService;

	public abstract string FileExtension { get; }
	public abstract RestRequestContentType RequestContentType { get; }

	protected StringBasedRequestContentStorage(IFileService fileService)
	{
		_fileService = fileService;
	}

	public async Task<HashSet<string>> WriteContent(
		RestRequest request,
		IOperationWithDetail<RestOperationDetail, RestRequest> operation
	)
	{
		if (request.Location == null) throw new InvalidOperationException("The request location must be non-null");

		var path = operation.ToAbsPath(request.Location);

		await _fileService.WriteText(path, request.Content?.ToString() ?? string.Empty);

		// Once the body is on disk it is dropped from the request, so only Location remains until
		// ReadContent fills Content again.
		request.Content = null;

		return [path];
	}

	public async Task ReadContent(RestRequest request, IOperationWithDetail<RestOperationDetail, RestRequest> operation)
	{
		if (request.Location == null) throw new InvalidOperationException("REST operation should have a corresponding request file");

		var path = operation.ToAbsPath(request.Location);

		request.Content = await _fileService.ReadText(path);
	}

	public bool AdjustContentAfterMoveOrDuplication(
		RestRequest request,
		IFileNode oldOperation,
		IFileNode newOperation
	)
	{
		return false;
	}
}
