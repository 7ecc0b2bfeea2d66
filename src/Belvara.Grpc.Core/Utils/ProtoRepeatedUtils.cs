using System.Collections;
using Google.Protobuf.Reflection;
using Belvara.Grpc.Core.Models;

namespace Belvara.Grpc.Core.Utils;

internal static class ProtoRepeatedUtils
{
    /// <summary>
    /// The element type follows the field type, e.g. a repeated int32 gives a
    /// ReflectionRepeatedField&lt;int&gt;.
    /// </summary>
    internal static IList CreateClrInstance(FieldDescriptor field) =>
        (IList)Activator.CreateInstance(
            typeof(ReflectionRepeatedField<>).MakeGenericType(field.FieldType.ClrType()), field)!;
}
