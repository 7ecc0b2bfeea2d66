/*
 * Marker attribute for classes that carries no data of its own.
 */
namespace Belvara.Common.XmlDocs;

[AttributeUsage(AttributeTargets.Class)]
public sealed class BuildXmlDocsAttribute : Attribute;
