/*
 * Acts as the browser for an OIDC login. It prints the start URL with spaces encoded as %20, asks
 * the user to paste the URL reached after signing in, and returns that pasted line as the
 * response.
 */
using System.CommandLine;
using IdentityModel.OidcClient.Browser;

namespace Belvara.Cli;

public class CliBrowser : IBrowser
{
    private readonly IConsole _console;

    public CliBrowser(IConsole console)
    {
        _console = console;
    }

    public async Task<BrowserResult> InvokeAsync(BrowserOptions options,
        CancellationToken cancellationToken = default)
    {
        _console
            .WriteLine($"Open the following URL in your browser to authenticate {EncodeSpaces(options.StartUrl)}");
        _console.WriteLine("Paste the resulting URL in the terminal window, as soon as the authentication is done");

        // Console.ReadLine cannot be cancelled, so it runs on a worker thread, and WaitAsync lets
        // the token end the wait.
        var readLineTask = Task.Run(Console.ReadLine, cancellationToken);
        var readUrl = await readLineTask.WaitAsync(cancellationToken);
        return new BrowserResult { Response = readUrl, ResultType = BrowserResultType.UserCancel };
    }

    private static string EncodeSpaces(string url)
    {
        return url.Replace(" ", "%20", StringComparison.Ordinal);
    }
}
