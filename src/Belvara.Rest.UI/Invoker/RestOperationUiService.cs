/*
 * Thin facade for UI callers: each public method unpacks a request model or string and forwards it
 * unchanged to one of three injected components (the template provider, the computed-details
 * loader or the response loader), returning that component's result with no state or logic of its
 * own.
 */
using Belvara.Rest.Core.Operations;
using Belvara.Rest.Data.Models;
using Belvara.Rest.UI.Models;
using Belvara.UI.Api;

namespace Belvara.Rest.UI.Invoker;

public class RestOperationUiService(
    RestResponseLoader responseLoader,
    RestComputedDetailsLoader computedDetailsLoader,
    RestOperationTemplateProvider operationTemplateProvider)
{
    private readonly RestResponseLoader _responseLoader = responseLoader;
    private readonly RestComputedDetailsLoader _computedDetailsLoader = computedDetailsLoader;
    private readonly RestOperationTemplateProvider _operationTemplateProvider = operationTemplateProvider;

    public object GetDefaultRequestContent(GetDefaultRequestContentModel model)
    {
        // Passes the operation id, content type and optional import stream id in that order; the
        // return type is object, so callers get whatever shape the provider builds.
        return _operationTemplateProvider.GetExampleRequestContent(
            model.ImportedOperationId, model.RequestContentType, model.ImportStreamId);
    }

    public RestOperationComputedDetails GetComputedDetails(GetComputedDetailsModel model)
    {
        return _computedDetailsLoader.LoadComputedDetails(
            model.ImportedOperationId, model.RequestContentType, model.ImportStreamId);
    }

    public bool ResponseExists(string location)
    {
        return _responseLoader.ResponseExists(location);
    }

    public Task<string> LoadRawResponse(string location)
    {
        return _responseLoader.LoadRawResponse(location);
    }

    public Task<string> LoadFormattedResponse(LoadFormattedResponseModel model)
    {
        // Only Location and ContentType are forwarded; LoadRawResponse above takes just the
        // location.
        return _responseLoader.LoadFormattedResponse(model.Location, model.ContentType);
    }

    public Task SaveResponseToFile(SaveResponseToFileRequestModel request)
    {
        return _responseLoader.SaveResponseToFile(request.Location, request.FileName, request.ContentType, request.Format);
    }
}
