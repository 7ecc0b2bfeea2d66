/*
 * Extracts the only request of a REST operation. It throws InvalidOperationException when the
 * request list is empty or holds several entries, rather than picking one of them.
 */
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Data.Extensions;

public static class OperationWithDetailExtensions
{
	public static RestRequest GetSingleRequest(
		this IOperationWithDetail<RestOperationDetail, RestRequest> operation
	)
	{
		if (operation.Requests.Count != 1) throw new InvalidOperationException("REST operations should always have one request");

		return operation.Requests[0];
	}
}
