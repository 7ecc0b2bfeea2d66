/*
 * Plain string key and value pair, both defaulting to empty.
 */
namespace Belvara.Grpc.Data.Models;

public class GrpcKeyValueEntry
{
    public string Key { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
}
