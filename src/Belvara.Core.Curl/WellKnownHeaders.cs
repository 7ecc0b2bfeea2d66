/*
 * Names of the headers that HttpHeaders exposes as typed properties.
 */
namespace Belvara.Core.Curl;

public static class WellKnownHeaders
{
    public const string ContentType = "Content-Type";
    public const string Accept = "Accept";
}
