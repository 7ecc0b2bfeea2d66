/*
 * Keys under which providers expose their objects to Scriban templates.
 */
namespace Belvara.Core.Templating.ScribanBelvaraApi
{
    public enum ScribanKey
    {
        EnvironmentDeprecatedDirectAccess,
        Faker,
        Environment,
        AuthConfig,
        UserVariables,
    }
}
