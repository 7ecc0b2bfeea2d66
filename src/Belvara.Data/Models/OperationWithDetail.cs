/*
 * Represents an operation whose details and requests are typed by generic parameters, with
 * optional script, auth and client-certificate settings. Explicit interface members expose the
 * same data as object and IOperationScript for untyped callers, casting on the way in. The copy
 * constructor builds an instance from any implementation of the typed interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Belvara.Data.Api.Models;

namespace Belvara.Data.Models;

public class OperationWithDetail<TDetails, TRequest> : Operation, IOperationWithDetail<TDetails, TRequest>
    where TDetails : new() where TRequest : new()
{
    /// <summary>
    /// The new modifier hides the base Details with the typed value, which starts as a fresh
    /// TDetails.
    /// </summary>
    public new TDetails Details { get; set; } = new();

    public List<TRequest> Requests { get; set; } = new();

    public OperationWithDetail()
    {
    }

    /// <summary>
    /// Script is rebuilt as an OperationScript, the concrete type that the interface setters below
    /// cast to. The other members are assigned directly from the source.
    /// </summary>
    public OperationWithDetail(IOperationWithDetail<TDetails, TRequest> operation) : base(operation)
    {
        Script = operation.Script != null ? new OperationScript(operation.Script) : null;
        Details = operation.Details;
        Requests = operation.Requests;
        AuthId = operation.AuthId;
        ClientCertificateId = operation.ClientCertificateId;
        ImportStreamId = operation.ImportStreamId;
    }

    #region IOperationWithDetail Properties & Methods

    /// <summary>
    /// The setter casts, so assigning a value that is not a TDetails throws.
    /// </summary>
    object IOperationWithDetail.Details { get => Details; set => Details = (TDetails)value; }

    public OperationScript Script { get; set; }
    /// <summary>
    /// Assigning any other IOperationScript implementation through these setters throws on the
    /// cast.
    /// </summary>
    IOperationScript IOperationWithDetail.Script { get => Script; set => Script = (OperationScript)value; }
    IOperationScript IOperationWithDetail<TDetails, TRequest>.Script { get => Script; set => Script = (OperationScript)value; }

    /// <summary>
    /// Builds a new list on every access, so the result is a snapshot and does not reflect later
    /// changes to Requests.
    /// </summary>
    IReadOnlyList<object> IOperationWithDetail.Requests => Requests.Cast<object>().ToList();

    public Guid? AuthId { get; set; }

    /// <summary>
    /// Written to JSON only when true, because false is the default.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool ResetAuth { get; set; }

    public Guid? ClientCertificateId { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool ResetClientCertificate { get; set; }

    /// <summary>
    /// The object overloads cast first and throw on a mismatched type. RemoveRequest removes only
    /// the first equal item and does nothing when none matches.
    /// </summary>
    public void AddRequest(object req) => Requests.Add((TRequest)req);

    public void AddRequest(TRequest req) => Requests.Add(req);

    public void RemoveRequest(object req) => Requests.Remove((TRequest)req);

    public void RemoveRequest(TRequest req) => Requests.Remove(req);

    public void ClearRequests()
    {
        Requests.Clear();
    }

    #endregion
}
