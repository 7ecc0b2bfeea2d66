/*
 * Reports test results: a failure writes its name and message to the error stream, and every
 * result's name goes to the verbose console.
 */
using System.CommandLine;
using Belvara.Cli.Api;
using Belvara.Cli.Api.Invoker;
using Belvara.Cli.Api.Rendering;
using Belvara.Data.Api.Models;

namespace Belvara.Cli.Invoker;

public class CliInvokerTestConsumer(IConsole console, IVerboseConsole verboseConsole) : ICliInvokerMessageConsumer<TestResultMessage>
{
	public void Consume(TestResultMessage message)
	{
		if (!message.Ok)
		{
			console.WriteErrorLine($"{message.Name} test failure");
			console.WriteErrorLine($"   {message.Message}");
		}

		// This runs for passing and failing tests alike.
		verboseConsole.WriteLine(message.Name);
	}
}
