using Google.Protobuf.Reflection;
using Belvara.Grpc.Core.Models;

namespace Belvara.Grpc.Core.Utils;

internal static class ProtoWellKnownUtils
{
    internal static bool IsWellKnownType(MessageDescriptor descriptor) =>
        descriptor.File.Package == ProtoConstants.GoogleProtobufPackage
        && ProtoConstants.WellKnownTypeFileNames.Contains(descriptor.File.Name);

    internal static bool IsWrapperType(this MessageDescriptor descriptor) =>
        descriptor.File.Package == ProtoConstants.GoogleProtobufPackage
        && descriptor.File.Name == ProtoConstants.WrappersProtoFileName;

    internal static FieldDescriptor GetWrappedField(this MessageDescriptor descriptor) =>
        descriptor.FindFieldByNumber(ProtoConstants.WrapperFieldNumber);

    /// <summary>
    /// The JSON parser hands over well-known values in their own form, e.g. a plain string for a
    /// StringValue or a generated Value, so such fields wrap them into reflection messages.
    /// </summary>
    internal static bool NeedsReflectionWrapping(FieldDescriptor field) =>
        field.FieldType == FieldType.Message && IsWellKnownType(field.MessageType);

    internal static void SetWrappedFieldValue(ReflectionMessage message, object value) =>
        message.SetFieldValue(message.Descriptor.GetWrappedField(), value);
}
