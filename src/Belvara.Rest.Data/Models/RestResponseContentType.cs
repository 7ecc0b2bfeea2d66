/*
 * Response body kinds that can be recognized, with Unknown as the default (zero) value.
 */
namespace Belvara.Rest.Data.Models;

public enum RestResponseContentType
{
	Unknown,
	Json,
	Xml,
	Yaml,
	Image,
	Pdf,
	Svg,
	Html,
	TextEventStream
}
