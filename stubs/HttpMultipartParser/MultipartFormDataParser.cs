// Stands in for the HttpMultipartParser package, which the registry does not serve: only
// MultipartFormDataParser.Parse with its Parameters and Files, handing the work on to
// Microsoft.AspNetCore.WebUtilities.MultipartReader.
using System.Text;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace HttpMultipartParser;

public class ParameterPart(string name, string data)
{
    public string Name { get; } = name;
    public string Data { get; } = data;
}

public class FilePart(string name, string fileName)
{
    public string Name { get; } = name;
    public string FileName { get; } = fileName;
}

public class MultipartFormDataParser
{
    private readonly List<ParameterPart> _parameters = [];
    private readonly List<FilePart> _files = [];

    public IReadOnlyList<ParameterPart> Parameters => _parameters;
    public IReadOnlyList<FilePart> Files => _files;

    /// <summary>
    /// A null boundary is taken from the first non-empty line; a null encoding means UTF-8.
    /// </summary>
    public static MultipartFormDataParser Parse(Stream stream, string? boundary = null, Encoding? encoding = null, int binaryBufferSize = 4096)
    {
        encoding ??= Encoding.UTF8;
        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        buffer.Position = 0;

        if (boundary == null)
        {
            using var lineReader = new StreamReader(buffer, encoding, false, binaryBufferSize, true);
            string? line;
            while ((line = lineReader.ReadLine()) != null && line.Trim().Length == 0)
            {
            }

            boundary = line?.Trim() ?? string.Empty;
            boundary = boundary.StartsWith("--", StringComparison.Ordinal) ? boundary[2..] : boundary;
            buffer.Position = 0;
        }

        var parser = new MultipartFormDataParser();
        var reader = new MultipartReader(boundary, buffer, binaryBufferSize);
        while (reader.ReadNextSectionAsync().GetAwaiter().GetResult() is { } section)
        {
            if (!ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var disposition))
            {
                continue;
            }

            var name = HeaderUtilities.RemoveQuotes(disposition.Name).Value ?? string.Empty;
            var fileName = HeaderUtilities.RemoveQuotes(disposition.FileName).Value;
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = disposition.FileNameStar.Value;
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                // File sections keep only their field name and file name here, and their body is
                // skipped; the package's FilePart also carries the file's data stream and content
                // type.
                parser._files.Add(new FilePart(name, fileName));
                continue;
            }

            using var sectionReader = new StreamReader(section.Body, encoding);
            parser._parameters.Add(new ParameterPart(name, sectionReader.ReadToEnd()));
        }

        return parser;
    }
}
