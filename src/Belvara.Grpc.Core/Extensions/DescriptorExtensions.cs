using Google.Protobuf.Reflection;

namespace Belvara.Grpc.Core.Extensions;

/// <summary>
/// Comments come from the source info of the descriptors, so they are only there when the import
/// kept it.
/// </summary>
public static class DescriptorExtensions
{
    /// <summary>
    /// The leading comment, or else the trailing one, without surrounding whitespace; null when
    /// there is none.
    /// </summary>
    public static string? GetComment(this DescriptorBase descriptor)
    {
        var declaration = descriptor.Declaration;
        var comment = string.IsNullOrWhiteSpace(declaration?.LeadingComments)
            ? declaration?.TrailingComments
            : declaration.LeadingComments;

        return string.IsNullOrWhiteSpace(comment) ? null : comment.Trim();
    }

    public static string[]? GetCommentLines(this DescriptorBase descriptor) =>
        descriptor.GetComment()?.Split('\n').Select(line => line.TrimEnd('\r')).ToArray();
}
