/*
 * Names a method by type, method name and parameter type keys.
 */
namespace Belvara.Common.XmlDocs;

public sealed record XmlDocsMethodDescriptor(string Type, string Method, params string[] ParamTypes);
