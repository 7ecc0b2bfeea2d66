/*
 * Callback contract that receives a loaded REST operation with its detail and requests.
 */
using Belvara.Data.Api.Models;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Data;

public interface IRestOperationLoadedHook
{
	void OperationLoaded(IOperationWithDetail<RestOperationDetail, RestRequest> operation);
}
