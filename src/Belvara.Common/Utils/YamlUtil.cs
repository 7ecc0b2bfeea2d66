/*
 * Serializes values to YAML through one shared serializer with default settings.
 */
using YamlDotNet.Serialization;

namespace Belvara.Common.Utils;

public static class YamlUtil
{
    private static readonly ISerializer Serializer = new SerializerBuilder().Build();

    public static string Serialize(object? value) => Serializer.Serialize(value);
}
