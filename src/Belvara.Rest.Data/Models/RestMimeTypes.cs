/*
 * MIME type strings for streamed responses: server-sent events and streamed JSON or XML.
 */
namespace Belvara.Rest.Data.Models;

public static class RestMimeTypes
{
	public static class Text
	{
		public const string EventStream = "text/event-stream";
	}

	public static class Application
	{
		public const string StreamJson = "application/stream+json";
		public const string StreamXml = "application/stream+xml";
	}
}
