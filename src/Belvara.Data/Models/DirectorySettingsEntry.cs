/*
 * One directory setting: optional environment, auth and client-certificate ids, reset flags for
 * auth and certificate, and a free-form options dictionary.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belvara.Data.Models;

public class DirectorySettingsEntry
{
    public Guid? EnvironmentId { get; set; }

    public Guid? AuthId { get; set; }

    /// <summary>
    /// The flag is left out of the written JSON while it is false. The same applies to
    /// ResetClientCertificate.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool ResetAuth { get; set; }

    public Guid? ClientCertificateId { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool ResetClientCertificate { get; set; }

    public Dictionary<string, object>? Options { get; set; }

    /// <summary>
    /// EnvironmentId and the two reset flags are not checked. An entry that sets only those still
    /// counts as empty.
    /// </summary>
    public bool IsEmpty()
    {
        return AuthId is null &&
               ClientCertificateId is null &&
               (Options is null || Options.Count == 0);
    }
}
