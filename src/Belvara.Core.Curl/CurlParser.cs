/*
 * Shared curl parser that runs PostParse after binding, so the returned options already have their
 * headers, method and body filled in.
 */
namespace Belvara.Core.Curl;

public class CurlParser : BaseCliParser<CurlCliOptions>
{
    public const string CurlCommandName = "curl";

    public static readonly CurlParser Instance = new();

    private CurlParser()
    {
    }

    public override CurlCliOptions Parse(string command)
    {
        var result = base.Parse(command);

        result.PostParse();

        return result;
    }
}
