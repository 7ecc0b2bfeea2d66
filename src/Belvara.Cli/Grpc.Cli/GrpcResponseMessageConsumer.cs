using System.CommandLine;
using Belvara.Cli.Api;
using Belvara.Cli.Api.Invoker;
using Belvara.Grpc.Data.Models;

namespace Belvara.Grpc.Cli;

/// <summary>
/// Writes each response message as JSON to the verbose console.
/// </summary>
public class GrpcResponseMessageConsumer(IVerboseConsole verboseConsole) : ICliInvokerMessageConsumer<GrpcResponseMessage>
{
    public void Consume(GrpcResponseMessage message)
    {
        verboseConsole.WriteLine(message.JsonContent);
    }
}
