/*
 * Tests for CurlParser.Instance, which turns a curl command line into options: request method,
 * URL, headers, body data, form fields, unknown options and the error raised when no URL is given.
 * Each test parses one command string and checks the resulting properties.
 */
using Belvara.Core.Curl;
using Xunit;

namespace Belvara.Tests.Common;

public class CurlParserTests
{
    /// <summary>
    /// Without -X the method stays null, and -X works with its value separate or attached. A -d
    /// alone implies POST, and -G turns a data request back into GET. The URL is found whether it
    /// comes before or after the options.
    /// </summary>
    [Theory]
    [InlineData("curl http://127.0.0.1/a", null)]
    [InlineData("curl -X PUT http://127.0.0.1/a", "PUT")]
    [InlineData("curl -XDELETE http://127.0.0.1/a", "DELETE")]
    [InlineData("curl http://127.0.0.1/a -d a=1", "POST")]
    [InlineData("curl -G http://127.0.0.1/a -d a=1", "GET")]
    public void Method(string command, string? expected)
    {
        var options = CurlParser.Instance.Parse(command);

        Assert.Equal(expected, options.RequestCommand);
        Assert.Equal("http://127.0.0.1/a", options.Url);
    }

    [Fact]
    public void Headers()
    {
        var options = CurlParser.Instance.Parse(
            "curl http://127.0.0.1 -H 'Content-Type: application/json; charset=utf-8' -H 'X-A: 1' --header 'x-a: 2'");

        // Parameters such as charset are split off the Content-Type, leaving MediaType as
        // application/json.
        Assert.Equal("application/json", options.Headers.ContentType?.MediaType);
        // -H and --header are the same option. Header names match case-insensitively, so X-A and
        // x-a share one entry, with values kept in command order.
        Assert.Equal(["1", "2"], options.Headers.ByName["X-A"]);
    }

    /// <summary>
    /// Data parts from -d and --data-raw are joined with &amp;. Single quotes are taken literally,
    /// and backslash escapes inside double quotes are removed. --data-urlencode encodes the value,
    /// so a space becomes +; a leading = encodes the rest with no name, giving c%26d. Every data
    /// form sets the method to POST.
    /// </summary>
    [Theory]
    [InlineData("-d a=1 -d b=2", "a=1&b=2")]
    [InlineData("--data-raw '{\"x\": 1}'", "{\"x\": 1}")]
    [InlineData("--data-raw \"{\\\"x\\\": 1}\"", "{\"x\": 1}")]
    [InlineData("--data-raw a=1 -d b=2", "a=1&b=2")]
    [InlineData("--data-urlencode 'q=a b' --data-urlencode '=c&d'", "q=a+b&c%26d")]
    public void Data(string args, string expected)
    {
        var options = CurlParser.Instance.Parse($"curl http://127.0.0.1 {args}");

        Assert.Equal(expected, options.Data);
        Assert.Equal("POST", options.RequestCommand);
    }

    [Fact]
    public void FormFields()
    {
        // -F values are kept verbatim, including the @ file reference and the space that quoting
        // preserved. --form-string values go to a separate list, and form fields never fill Data.
        var options = CurlParser.Instance.Parse("curl http://127.0.0.1 -F name=value -F 'file=@files/a b.txt' --form-string x=y");

        Assert.Equal(["name=value", "file=@files/a b.txt"], options.FormFields);
        Assert.Equal(["x=y"], options.FormFieldStrings);
        Assert.Null(options.Data);
    }

    /// <summary>
    /// --compressed and -u are passed over: the URL is still found and no header is added for them.
    /// </summary>
    [Theory]
    [InlineData("curl --compressed http://127.0.0.1/a")]
    [InlineData("curl http://127.0.0.1/a -u user:secret")]
    public void OptionsTheParserDoesNotKnowAreSkipped(string command)
    {
        var options = CurlParser.Instance.Parse(command);

        Assert.Equal("http://127.0.0.1/a", options.Url);
        Assert.Empty(options.Headers.ByName);
    }

    [Fact]
    public void MissingUrlIsAParseError()
    {
        // A command without a URL throws CliParserException with a non-empty Error and a
        // LocalizedMessage equal to Message.
        var ex = Assert.Throws<CliParserException>(() => CurlParser.Instance.Parse("curl -X GET"));

        Assert.NotEmpty(ex.Error);
        Assert.Equal(ex.Message, ex.LocalizedMessage);
    }
}
