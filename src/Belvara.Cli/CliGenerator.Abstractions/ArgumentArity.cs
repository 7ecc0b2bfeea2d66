/*
 * How many values a command argument accepts.
 */
namespace Belvara.CliGenerator.Abstractions;

public enum ArgumentArity
{
    ExactlyOne,
    ZeroOrMore,
    OneOrMore
}
