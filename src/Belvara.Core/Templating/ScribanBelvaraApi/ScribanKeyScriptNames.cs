/*
 * Extension that maps four ScribanKey values to template names, such as UserVariables to "vars".
 * Any other key, such as EnvironmentDeprecatedDirectAccess, throws ArgumentOutOfRangeException.
 */
namespace Belvara.Core.Templating.ScribanBelvaraApi;

internal static class ScribanKeyScriptNames
{
    internal static string GetScriptName(this ScribanKey key) => key switch
    {
        ScribanKey.Faker => "faker",
        ScribanKey.Environment => "env",
        ScribanKey.AuthConfig => "auth",
        ScribanKey.UserVariables => "vars",
        _ => throw new ArgumentOutOfRangeException(nameof(key), key, null)
    };
}
