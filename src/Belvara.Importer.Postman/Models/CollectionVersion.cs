using System.Text.Json.Serialization;
using Belvara.Importer.Postman.Converters;

namespace Belvara.Importer.Postman.Models;

/// <summary>
/// Union of the two JSON forms of a version: an object with numeric parts, or a plain string; only
/// one field is set.
/// </summary>
internal struct CollectionVersion
{
    public CollectionVersionClass CollectionVersionClass;
    public string String;

    /// <summary>
    /// Implicit conversions let the converter return either form directly.
    /// </summary>
    public static implicit operator CollectionVersion(CollectionVersionClass collectionVersionClass)
    {
        return new CollectionVersion { CollectionVersionClass = collectionVersionClass };
    }

    public static implicit operator CollectionVersion(string @string)
    {
        return new CollectionVersion { String = @string };
    }
}

/// <summary>
/// A postman collection's semantic version.
/// </summary>
internal class CollectionVersionClass
{
    /// <summary>
    /// A pre-release/build identifier. If this is null, it's empty, otherwise it's a period-separated string (e.g. x.81)!
    /// </summary>
    [JsonPropertyName("identifier")]
    public string Identifier { get; set; }

    [JsonPropertyName("major")]
    public long Major { get; set; }

    [JsonPropertyName("meta")]
    public object Meta { get; set; }

    [JsonPropertyName("minor")]
    public long Minor { get; set; }

    [JsonPropertyName("patch")]
    public long Patch { get; set; }
}
