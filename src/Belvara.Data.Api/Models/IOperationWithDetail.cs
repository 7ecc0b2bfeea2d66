/*
 * An operation with details, script, requests, and auth and client certificate choices, in both
 * untyped and typed forms.
 */
namespace Belvara.Data.Api.Models;

public interface IOperationWithDetail : IOperation, IFileNode
{
    object? Details { get; set; }
    IOperationScript? Script { get; set; }

    IReadOnlyList<object> Requests { get; }

    Guid? AuthId { get; set; }
    bool ResetAuth { get; set; }

    Guid? ClientCertificateId { get; set; }
    bool ResetClientCertificate { get; set; }

    void AddRequest(object req);
    void RemoveRequest(object req);

    void ClearRequests();
}

/// <summary>
/// The typed form hides the untyped members with new: Details becomes TDetails and get-only, and
/// Requests becomes a List&lt;TRequest&gt;. OperationStorageHookAdapter casts untyped operations to
/// this interface, so an implementation must provide both forms.
/// </summary>
public interface IOperationWithDetail<TDetails, TRequest> : IOperationWithDetail, IOperation
    where TDetails : new()
    where TRequest : new()
{
    new TDetails Details { get; }
    new IOperationScript? Script { get; set; }

    new List<TRequest> Requests { get; }

    new Guid? AuthId { get; set; }
    new Guid? ClientCertificateId { get; set; }

    void AddRequest(TRequest req);
    void RemoveRequest(TRequest req);
}
