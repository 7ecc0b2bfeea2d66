/*
 * Prints a saved response body to the verbose console by turning the message's relative data
 * location into an absolute path and reading the file.
 */
using System.CommandLine;
using System.IO.Abstractions;
using Belvara.Cli.Api;
using Belvara.Cli.Api.Invoker;
using Belvara.Core.Api.Utils;
using Belvara.Rest.Data.Models;

namespace Belvara.Rest.Cli;

/// <summary>
/// Writes the saved response body to the verbose console.
/// </summary>
public class RestResponseMessageConsumer(IVerboseConsole verboseConsole, IDataPathProvider dataPathProvider, IFileSystem fileSystem)
    : ICliInvokerMessageConsumer<RestResponseMessage>
{
    public void Consume(RestResponseMessage message)
    {
        // The whole file is read into memory, and any read error propagates out of Consume.
        verboseConsole.WriteLine(fileSystem.File.ReadAllText(dataPathProvider.RelativeDataPathToAbsolute(message.Location)));
    }
}
