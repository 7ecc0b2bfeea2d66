/*
 * Key-value pair for extra OpenID Connect request parameters; Ignored is omitted from JSON output
 * while false.
 */
using System.Text.Json.Serialization;

namespace Belvara.Core.Auth.Handler.OpenIdConnect;

public record OpenIdConnectAdditionalParameter
{
    public string Key { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool Ignored { get; set; }
}
