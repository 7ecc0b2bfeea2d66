/*
 * Holds the curl options that the CommandLine library binds from a command. PostParse derives
 * further values and must run after binding: headers are parsed into HttpHeaders, -G forces GET,
 * and the data options are joined into one body string that also defaults the method to POST.
 */
using CommandLine;
using CommandLine.Text;
using Belvara.Common.Extensions;
using System.Text;
using System.Web;

namespace Belvara.Core.Curl;

public class CurlCliOptions
{
    private const char UrlValuesSeparator = '&';
    private const char UrlKeyValueSeparator = '=';

    [Option('X', "request")]
    public string? RequestCommand { get; set; }

    [Option("data-raw")]
    public string? DataRaw { get; set; }

    [Option('d', "data")]
    public IEnumerable<string>? DataEntries { get; set; }

    [Option("data-urlencode")]
    public IEnumerable<string>? DataUrlEncoded { get; set; }

    [Option('F', "form")]
    public IEnumerable<string>? FormFields { get; set; }

    [Option("form-string")]
    public IEnumerable<string>? FormFieldStrings { get; set; }

    public string? Data { get; private set; }

    [Option('G', "get")]
    public bool Get { get; set; }

    [Option('H', "header")]
    public IEnumerable<string> RawHeaders { get; set; } = [];

    public HttpHeaders Headers { get; set; } = new HttpHeaders();

    [Value(0, Required = true)]
    public string Url { get; set; } = string.Empty;

    internal void PostParse()
    {
        Headers = new HttpHeaders(RawHeaders);

        if (Get == true)
        {
            RequestCommand = "GET";
        }

        JoinData();
    }

    private const string RequestCommandPost = "POST";

    private void JoinData()
    {
        // Without -d or --data-urlencode nothing is joined, so Data stays null even when
        // --data-raw was given.
        if (DataUrlEncoded == null && DataEntries == null)
        {
            return;
        }

        // Parts are joined in the order raw, -d entries, then url-encoded entries, separated by
        // '&': -d a=1 -d b=2 gives "a=1&b=2".
        var sb = new StringBuilder(DataRaw ?? string.Empty);
        AppendData(sb);
        AppendDataUrlEncoded(sb);

        Data = sb.ToString();

        if (Data.Length == 0)
        {
            Data = null;
            return;
        }

        // Sets POST only when neither -X nor -G chose a method.
        RequestCommand ??= RequestCommandPost;
    }

    private void AppendDataUrlEncoded(StringBuilder sb)
    {
        if (DataUrlEncoded is null)
        {
            return;
        }

        foreach (var dataUrlEncoded in DataUrlEncoded)
        {
            // The separator is written before the empty-entry check, so an empty entry still adds
            // an '&'.
            if (sb.Length > 0)
            {
                sb.Append(UrlValuesSeparator);
            }

            if (dataUrlEncoded.Length == 0)
            {
                continue;
            }

            // Only the value is encoded, so "q=a b" becomes "q=a+b"; when the key part is empty,
            // only the encoded value is written.
            var (key, value) = dataUrlEncoded.SplitAtFirst(UrlKeyValueSeparator);

            if (key.Length > 0)
            {
                sb.Append(key);
                sb.Append(UrlKeyValueSeparator);
            }

            sb.Append(HttpUtility.UrlEncode(value));
        }
    }

    private void AppendData(StringBuilder sb)
    {
        if (DataEntries is null)
        {
            return;
        }

        foreach (var dataEntry in DataEntries)
        {
            if (sb.Length > 0)
            {
                sb.Append(UrlValuesSeparator);
            }

            sb.Append(dataEntry);
        }
    }
}
