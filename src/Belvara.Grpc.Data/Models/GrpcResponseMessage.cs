/*
 * Response message body as JSON with its duration in milliseconds, which also decides whether the
 * message goes into history.
 */
using Belvara.Data.Api.Models;
using System.Text.Json.Serialization;

namespace Belvara.Grpc.Data.Models;

public class GrpcResponseMessage : InvokerMessage
{
    private const int MaxByteSizeForHistory = 50_000_000; // 50 MB

    public GrpcResponseMessage(string jsonContent, TimeSpan duration)
    {
        JsonContent = jsonContent;
        DurationMillis = duration.TotalMilliseconds;
    }

    /// <summary>
    /// The deserializer uses this constructor, so a stored duration is read back as raw
    /// milliseconds.
    /// </summary>
    [JsonConstructor]
    public GrpcResponseMessage(string jsonContent, double durationMillis)
    {
        JsonContent = jsonContent;
        DurationMillis = durationMillis;
    }

    public string JsonContent { get; internal set; }
    public double DurationMillis { get; internal set; }
    /// <summary>
    /// Length times two estimates the UTF-16 size in bytes. For example, 24,999,999 chars gives
    /// 49,999,998 and is historized, while 25,000,000 chars gives 50,000,000 and is not.
    /// </summary>
    public override bool Historize => JsonContent.Length * 2 < MaxByteSizeForHistory;
}
