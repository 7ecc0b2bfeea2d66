/*
 * Client callback that reports an error result from an asynchronous backend call.
 */
using SpiderEye.Bridge.Models;

namespace Belvara.UI.ClientServices;

public interface IErrorClientService
{
    Task OnAsyncError(ApiResultModel apiResult);
}
