/*
 * Shared names and separators: the invoker and importer identifiers, the HTTP path separator, and
 * the '=' and '&' characters that split URL key/value pairs.
 */
namespace Belvara.Rest.Data;

public static class RestConstants
{
	public const string InvokerName = "rest";
	public const string OpenApiFileImporterName = "OpenApiFileImporter";
	public const string OpenApiUrlImporterName = "OpenApiUrlImporter";

	public const char HttpPathSeparator = '/';
	public const string CurlRestTextImporter = "CurlRest";

	public const char UrlKeyValueSeparator = '=';
	public const char UrlValuesSeparator = '&';
}
