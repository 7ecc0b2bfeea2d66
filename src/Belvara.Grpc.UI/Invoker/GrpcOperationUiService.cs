/*
 * Exposes three gRPC operation actions to the UI. Each action unpacks a request model and forwards
 * its fields to one injected handler: the computed-details loader, the method-change handler or
 * the response saver. The class keeps no state beyond those handlers, and it returns their tasks
 * directly without awaiting them.
 */
using System.Threading.Tasks;
using Belvara.Grpc.Core.Operations;
using Belvara.Grpc.Data.Models;
using Belvara.Grpc.UI.Models;
using Belvara.UI.Api;

namespace Belvara.Grpc.UI.Invoker;

public class GrpcOperationUiService
{
    private readonly GrpcComputedDetailsLoader _computedDetailsLoader;
    private readonly GrpcOperationChangeMethodHandler _changeMethodHandler;
    private readonly GrpcOperationResponseSaver _responseSaver;

    public GrpcOperationUiService(GrpcComputedDetailsLoader computedDetailsLoader, GrpcOperationChangeMethodHandler changeMethodHandler, GrpcOperationResponseSaver responseSaver)
    {
        _computedDetailsLoader = computedDetailsLoader;
        _changeMethodHandler = changeMethodHandler;
        _responseSaver = responseSaver;
    }

    public GrpcOperationComputedDetails GetComputedDetails(GetComputedDetailsModel model)
    {
        return _computedDetailsLoader.LoadComputedDetails(model.MethodFqn, model.ImportStreamId);
    }

    public Task ChangeGrpcMethod(GrpcOperationChangeMethodModel model)
    {
        // OverwriteRequests is passed through unchanged, so the handler alone decides what happens
        // to existing requests.
        return _changeMethodHandler.ChangeMethod(model.OperationPath, model.NewMethodFqn,
            model.NewImportStreamId, model.OverwriteRequests);
    }

    public Task SaveLatestHistoryEntryResponsesToFile(SaveLastResponseToFileModel model)
    {
        return _responseSaver.SaveLatestHistoryEntryResponsesToFile(model.OperationPath, model.FileName);
    }
}
