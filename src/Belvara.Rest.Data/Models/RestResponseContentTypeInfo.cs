/*
 * Parsed response content type, together with its raw and simplified strings, text and
 * event-stream flags, and an optional charset.
 */
namespace Belvara.Rest.Data.Models;

public record struct RestResponseContentTypeInfo(
	RestResponseContentType Parsed,
	string Raw,
	string Simplified,
	bool TextBased,
	bool StreamedEvents,
	string? CharSet
);
