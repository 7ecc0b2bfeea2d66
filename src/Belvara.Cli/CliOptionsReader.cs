/*
 * Turns Belvara config options into System.CommandLine options whose default comes from an
 * environment variable, falling back to the option's CLI default. The untyped ToOption picks the
 * typed overload by trying casts in a fixed order, and the typed overload leaves reading the
 * environment to a default-value factory. If an environment value cannot be parsed, an error line
 * is printed and the CLI default is used instead of failing.
 */
using System.CommandLine;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Belvara.Cli.Api.Rendering;
using Belvara.Core;
using Belvara.Data.Models;

namespace Belvara.Cli;

public static class CliOptionsReader
{
    public static Option ToOption(this IBelvaraConfigOption config, IConsole console)
    {
        // Casts are tried in the order string, object, int, long, bool, then TimeSpan. The first
        // match wins, and any other value type throws InvalidOperationException.
        return (config as IBelvaraConfigOption<string>) switch
        {
            not null and var x => x.ToOption(console),
            _ => (config as IBelvaraConfigOption<object>) switch
            {
                not null and var x => x.ToOption(console),
                _ => (config as IBelvaraConfigOption<int>) switch
                {
                    not null and var x => x.ToOption(console),
                    _ => (config as IBelvaraConfigOption<long>) switch
                    {
                        not null and var x => x.ToOption(console),
                        _ => (config as IBelvaraConfigOption<bool>) switch
                        {
                            not null and var x => x.ToOption(console),
                            _ => (config as IBelvaraConfigOption<TimeSpan>) switch
                            {
                                not null and var x => x.ToOption(console),
                                _ => throw new InvalidOperationException(
                                    $"Unsupported config value type {config.ValueType}"),
                            },
                        },
                    },
                },
            },
        };
    }

    public static Option<T> ToOption<T>(this IBelvaraConfigOption<T> config, IConsole console)
    {
        string[] optionNames = [.. config.CliOptionAliases];
        // The default is a factory, so the environment is read when System.CommandLine asks for
        // the default, not when the option is built. Help shows the environment variable name
        // after the description.
        return new(optionNames,
            () => GetDefaultValue(config, console),
            $"{config.Description} [env: {config.EnvironmentOptionName}]");
    }

    /// <summary>
    /// The (T)(object) casts box the parsed value so it can be returned as T. For example, with T
    /// as int and the variable set to "42", the result is 42. If it is set to "abc", TryParse
    /// fails, an error line is written and CliDefaultValue is returned.
    /// </summary>
    private static T GetDefaultValue<T>(IBelvaraConfigOption<T> option, IConsole console)
    {
        string? val = System.Environment.GetEnvironmentVariable(option.EnvironmentOptionName);
        if (val is null)
        {
            return option.CliDefaultValue;
        }

        if (typeof(T) == typeof(string))
        {
            return (T)(object)val;
        }

        if (typeof(T) == typeof(bool))
        {
            return bool.TryParse(val, out var boolValue)
                ? (T)(object)boolValue
                : DefaultValueWithMessage(option, val, console);
        }

        if (typeof(T) == typeof(int))
        {
            return int.TryParse(val, out var intValue)
                ? (T)(object)intValue
                : DefaultValueWithMessage(option, val, console);
        }

        if (typeof(T) == typeof(long))
        {
            return long.TryParse(val, out var longValue)
                ? (T)(object)longValue
                : DefaultValueWithMessage(option, val, console);
        }

        if (typeof(T) == typeof(TimeSpan))
        {
            return TimeSpan.TryParse(val, out var timeSpanValue)
                ? (T)(object)timeSpanValue
                : DefaultValueWithMessage(option, val, console);
        }

        throw new ArgumentException($"Options of type {option.ValueType.Name} are not supported", nameof(option));
    }

    private static T DefaultValueWithMessage<T>(IBelvaraConfigOption<T> option, string stringValue, IConsole console)
    {
        console.WriteErrorLine(
            $"Error while reading {option.EnvironmentOptionName}: parsing environment variable value '{stringValue}' of type {option.ValueType.Name} failed");
        return option.CliDefaultValue;
    }
}
