/*
 * Operation outcome; every member is required, and only DetailMessage can change after
 * initialization.
 */
namespace Belvara.Core.Api.Invoker.State;

public class OperationStatus
{
    public required int Code { get; init; }

    public required string StatusName { get; init; }
    
    public required string? DetailMessage { get; set; }

    public required bool Success { get; init; }
}
