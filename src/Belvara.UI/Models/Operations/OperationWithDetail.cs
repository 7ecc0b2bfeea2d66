/*
 * An operation with its full detail: raw JSON details and requests, optional auth and client
 * certificate ids with reset flags, and an optional script. Requests is a concrete List, with the
 * MA0016 warning suppressed for this class.
 */
using Newtonsoft.Json.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Belvara.UI.Models.Operations;

[SuppressMessage("ReSharper", "CollectionNeverUpdated.Global", Justification = "This is a contract for the UI, not settable")]
[SuppressMessage("Design", "MA0016:Prefer using collection abstraction instead of implementation", Justification = "This is a contract for the UI, not settable")]
public class OperationWithDetail : Operation
{
  public JRaw? Details { get; set; }

  public Guid? AuthId { get; set; }

  public bool ResetAuth { get; set; }

  public Guid? ClientCertificateId { get; set; }

  public bool ResetClientCertificate { get; set; }

  public List<JRaw> Requests { get; set; } = [];

  public OperationScript? Script { get; set; }
}
