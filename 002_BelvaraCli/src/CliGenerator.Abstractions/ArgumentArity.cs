namespace Belvara.CliGenerator.Abstractions;

public enum ArgumentArity
{
    Zero,
    ZeroOrOne,
    ExactlyOne,
    ZeroOrMore,
    OneOrMore
}
