/*
 * Contract for persisting one kind of request body, identified by RequestContentType and
 * FileExtension. WriteContent stores a request's content for an operation and returns a nullable
 * set of strings. ReadContent loads the content back into the request.
 * AdjustContentAfterMoveOrDuplication receives the old and new file nodes of a moved or duplicated
 * operation and returns a bool.
 */
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.RequestContent;

namespace Belvara.Rest.Data.RequestContentStorage;

public interface IRequestContentStorage
{
	RestRequestContentType RequestContentType { get; }
	string FileExtension { get; }

	Task<HashSet<string>?> WriteContent(
		RestRequest request,
		IOperationWithDetail<RestOperationDetail, RestRequest> operation
	);

	Task ReadContent(
		RestRequest request,
		IOperationWithDetail<RestOperationDetail, RestRequest> operation
	);

	bool AdjustContentAfterMoveOrDuplication(
		RestRequest request,
		IFileNode oldOperation,
		IFileNode newOperation
	);
}
