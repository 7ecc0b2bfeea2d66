/*
 * Describes one setting by its config property, CLI option and aliases, environment name, value
 * type, default and description; the generic version narrows CliDefaultValue to T.
 */
using System;
using System.Collections.Generic;

namespace Belvara.Data.Models;

public interface IBelvaraConfigOption
{
    Type ValueType { get; }

    object? CliDefaultValue { get; }

    string ConfigPropertyName { get; }

    string CliOptionName { get; }

    IReadOnlyCollection<string> CliOptionAliases { get; }

    string EnvironmentOptionName { get; }

    string Description { get; }

    bool IsRelevantForAllCliCommands { get; }
}

public interface IBelvaraConfigOption<out T> : IBelvaraConfigOption
{
    new T CliDefaultValue { get; }
}
