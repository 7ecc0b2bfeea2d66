using System;
using System.Collections.Generic;
using System.Diagnostics;
using Belvara.Common.Utils;

namespace Belvara.Data.Models;

[DebuggerDisplay("Config {ConfigPropertyName}<{ValueType.Name}>")]
public class BelvaraConfigOption<T> : IBelvaraConfigOption<T>
{
    public const string BelvaraEnvironmentVariablePrefix = "BELVARA_";

    private const string CliOptionNamePrefix = "--";

    /// <summary>
    /// For example, "ScriptingTimeout" gives the environment variable BELVARA_SCRIPTINGTIMEOUT. The
    /// --prefixed kebab-case name is always added last, after any aliases passed in.
    /// </summary>
    public BelvaraConfigOption(string configPropertyName, T cliDefaultValue, string description, IEnumerable<string>? cliAliases = null, bool isRelevantForAllCliCommands = true)
    {
        IsRelevantForAllCliCommands = isRelevantForAllCliCommands;

        CliOptionName = TextUtils.ToKebabCase(configPropertyName);
        ConfigPropertyName = configPropertyName;

        CliDefaultValue = cliDefaultValue;
        EnvironmentOptionName = BelvaraEnvironmentVariablePrefix + configPropertyName.ToUpperInvariant();

        Description = description;

        var aliases = new List<string>();

        if (cliAliases is not null)
        {
            aliases.AddRange(cliAliases);
        }

        aliases.Add(CliOptionNamePrefix + CliOptionName);

        CliOptionAliases = aliases;
    }

    public Type ValueType => typeof(T);

    /// <summary>
    /// The null-forgiving operator suppresses the warning only; the value may still be null for
    /// reference types.
    /// </summary>
    object IBelvaraConfigOption.CliDefaultValue => CliDefaultValue!;

    /// <summary>
    /// Eg. for a belvara cli daemon command
    /// </summary>
    public string CliOptionName { get; }

    public string ConfigPropertyName { get; }

    /// <summary>
    /// default option is in kebab case and prefixed with --
    /// </summary>
    public IReadOnlyCollection<string> CliOptionAliases { get; }

    /// <summary>
    /// default option is prefixed with BELVARA_ and in upper case.
    /// </summary>
    public string EnvironmentOptionName { get; }

    public string Description { get; }

    public T CliDefaultValue { get; }

    public bool IsRelevantForAllCliCommands { get; }
}
