/*
 * Metadata pair with an Ignored flag that deconstructs into key, value and flag.
 */
using System.Text.Json.Serialization;

namespace Belvara.Grpc.Data.Models;

public class GrpcMetadataEntry : GrpcKeyValueEntry
{
    /// <summary>
    /// When the flag is false it is left out of written JSON, so only ignored entries carry it.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool Ignored { get; set; }

    public void Deconstruct(out string key, out string value, out bool ignored)
    {
        key = Key;
        value = Value;
        ignored = Ignored;
    }
}
