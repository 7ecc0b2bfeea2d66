/*
 * A command's entry point, which runs asynchronously through Invoke.
 */
namespace Belvara.CliGenerator.Abstractions;

public interface ICommand
{
    Task Invoke();
}
