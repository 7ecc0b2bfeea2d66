/*
 * Settings attached to a directory: optional environment, auth and client certificate ids, reset
 * flags for auth and certificate, and raw JSON options by name; CA2227 is suppressed so Options
 * can be assigned whole.
 */
using Newtonsoft.Json.Linq;

namespace Belvara.UI.Models.DirectorySettings;

#pragma warning disable CA2227
public class DirectorySettingsEntry
{
  public Guid? EnvironmentId { get; set; }
  public Guid? AuthId { get; set; }
  public bool ResetAuth { get; set; }
  public Guid? ClientCertificateId { get; set; }
  public bool ResetClientCertificate { get; set; }
  public Dictionary<string, JRaw>? Options { get; set; }
}
#pragma warning restore CA2227
