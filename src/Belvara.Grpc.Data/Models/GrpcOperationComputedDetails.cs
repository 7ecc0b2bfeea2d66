/*
 * Derived method details that PrepareOperationForSave clears before each save.
 */
namespace Belvara.Grpc.Data.Models;

public class GrpcOperationComputedDetails
{
    public bool? MethodImported { get; set; }
    public string? JsonSchema { get; set; }

    public string? Declaration { get; set; }
}
