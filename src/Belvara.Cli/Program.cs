/*
 * Entry point that sets UTF-8 console output, runs CliApp and returns its exit code. Any exception
 * that escapes is written to standard error as a localized message, and the method then returns
 * UnknownError.
 */
using System.Globalization;
using System.Text;
using Belvara.Cli.Resources;
using Belvara.Common;

namespace Belvara.Cli;

public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        try
        {
            Console.OutputEncoding = Encoding.UTF8;
            var app = new CliApp();
            return await app.Run(args);
        }
        catch (Exception e)
        {
            var message = string.Format(CultureInfo.CurrentCulture, Strings.Errors_InitializationFailed, e);
            await Console.Error.WriteLineAsync(message);
            return (int)ExitCodes.UnknownError;
        }
    }
}
