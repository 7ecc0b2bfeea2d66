using Belvara.Common.Utils;
using Belvara.Core.Api.History;
using Belvara.Data.Api.FileSystem;
using Belvara.Grpc.Data;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Core.Operations;

public class GrpcOperationResponseSaver(IHistory<GrpcOperationDetail, GrpcRequest> history, IFileService fileService)
{
    /// <summary>
    /// Writes the response messages of the latest call: one response as it is, several as a JSON
    /// array. Without any history nothing is written.
    /// </summary>
    public async Task SaveLatestHistoryEntryResponsesToFile(string operationPath, string fileName)
    {
        var entry = await history.GetLatest(operationPath, GrpcConstants.InvokerName);
        if (entry == null)
        {
            return;
        }

        // History keeps the messages as they were serialized, with their class name as "type".
        var responses = entry.InvokerMessages
            .Where(m => m.TryGetProperty("type", out var type) && type.GetString() == nameof(GrpcResponseMessage))
            .Select(m => JsonUtil.Deserialize<GrpcResponseMessage>(m)!.JsonContent)
            .ToList();

        var content = responses.Count == 1
            ? responses[0]
            : "[" + Environment.NewLine + string.Join("," + Environment.NewLine, responses) + Environment.NewLine + "]";
        await fileService.WriteText(fileName, content);
    }
}
