/*
 * Read-only settings: a scripting timeout and a maximum REST response size.
 */
namespace Belvara.Data.Api.Models;

public interface IBelvaraConfig
{
    int ScriptingTimeout { get; }
    long RestMaxResponseSize { get; }
}
