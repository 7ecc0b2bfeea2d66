/*
 * Maps the AuthType enum to and from its lowercase JSON string form for System.Text.Json. Read
 * matches the current string token against eleven fixed names, and Write emits the same eleven
 * names, so every value written reads back as the same member.
 */
using Belvara.Importer.Postman.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace Belvara.Importer.Postman.Converters;

internal class AuthTypeConverter : JsonConverter<AuthType>
{
    public override bool CanConvert(Type t) => t == typeof(AuthType);

    /// <summary>
    /// Matching is exact and case-sensitive, so "Basic" or "OAUTH2" throws. A JSON null makes
    /// GetString return null, which the var pattern also catches, so the exception carries an empty
    /// name. A number or other non-string token makes GetString itself throw.
    /// </summary>
    public override AuthType Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        reader.GetString() switch
        {
            "apikey" => AuthType.Apikey,
            "awsv4" => AuthType.Awsv4,
            "basic" => AuthType.Basic,
            "bearer" => AuthType.Bearer,
            "digest" => AuthType.Digest,
            "edgegrid" => AuthType.Edgegrid,
            "hawk" => AuthType.Hawk,
            "noauth" => AuthType.Noauth,
            "ntlm" => AuthType.Ntlm,
            "oauth1" => AuthType.Oauth1,
            "oauth2" => AuthType.Oauth2,
            var v => throw new InvalidOperationException($"Unrecognized auth type {v}"),
        };

    /// <summary>
    /// Each case writes the name as a JSON string through the serializer and returns at once. Only
    /// a value naming none of the eleven members, such as an integer cast to AuthType, reaches the
    /// throw below.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, AuthType value, JsonSerializerOptions options)
    {
        switch (value)
        {
            case AuthType.Apikey:
                JsonSerializer.Serialize(writer, "apikey", options);
                return;
            case AuthType.Awsv4:
                JsonSerializer.Serialize(writer, "awsv4", options);
                return;
            case AuthType.Basic:
                JsonSerializer.Serialize(writer, "basic", options);
                return;
            case AuthType.Bearer:
                JsonSerializer.Serialize(writer, "bearer", options);
                return;
            case AuthType.Digest:
                JsonSerializer.Serialize(writer, "digest", options);
                return;
            case AuthType.Edgegrid:
                JsonSerializer.Serialize(writer, "edgegrid", options);
                return;
            case AuthType.Hawk:
                JsonSerializer.Serialize(writer, "hawk", options);
                return;
            case AuthType.Noauth:
                JsonSerializer.Serialize(writer, "noauth", options);
                return;
            case AuthType.Ntlm:
                JsonSerializer.Serialize(writer, "ntlm", options);
                return;
            case AuthType.Oauth1:
                JsonSerializer.Serialize(writer, "oauth1", options);
                return;
            case AuthType.Oauth2:
                JsonSerializer.Serialize(writer, "oauth2", options);
                return;
        }
        throw new ArgumentOutOfRangeException(nameof(value), value, null);
    }
}
