/*
 * One method's documentation texts, with parameter texts looked up by name.
 */
namespace Belvara.Common.XmlDocs;

public record MethodXmlDocs(string? Summary, string? Returns, IReadOnlyDictionary<string, string>? Parameters = null);
