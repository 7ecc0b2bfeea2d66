namespace Belvara.Grpc.Core.TextImporter.GrpCurl;

// See https://github.com/fullstorydev/grpcurl#usage
internal class GrpCurlOptions
{
    public const string FormatJson = "json";

    /// <summary>
    /// The endpoint and method come from the positional arguments.
    /// </summary>
    public string Endpoint { get; set; } = string.Empty;

    public string Method { get; set; } = string.Empty;

    // -d
    public string? Data { get; set; }

    // -emit-defaults is ignored
    // -allow-unknown-fields is ignored
    // -connect-timeout is ignored - irrelevant for imports

    // -H
    public List<(string Name, string Value)> Headers { get; } = [];

    // -format
    public string Format { get; set; } = FormatJson;

    // -insecure
    public bool? Insecure { get; set; }

    // -max-msg-sz
    public int? MaxMessageSize { get; set; }

    // -max-time (seconds)
    public double? MaxTimeInSeconds { get; set; }

    // -plaintext https or http, default: https
    public bool? PlainText { get; set; }
}
