using Google.Protobuf.Reflection;
using System.Collections.Generic;

namespace Belvara.Grpc.Core;

/// <summary>
/// Fixed names and field numbers of the protobuf well-known types, matched exactly against
/// descriptor names.
/// </summary>
public static class ProtoConstants
{
    // This is the json name of the type field in anys.
    internal const string AnyTypeUrlField = "@type";

    // This is the json name of the value field in anys for Well-Known-Types.
    internal const string AnyWellKnownTypeValueField = "value";

    // The field number in a wrapper type. See wrappers.proto.
    internal const int WrapperFieldNumber = 1;

    // The field number of the key field in a map entry.
    internal const int MapKeyFieldNumber = 1;

    // The field number of the value field in a map entry.
    internal const int MapValueFieldNumber = 2;

    /// <summary>
    /// Package of the well-known types; every full name below starts with it.
    /// </summary>
    internal const string GoogleProtobufPackage = "google.protobuf";

    /// <summary>
    /// Relative path with forward slashes, in the same form as the entries of
    /// WellKnownTypeFileNames.
    /// </summary>
    internal const string WrappersProtoFileName = "google/protobuf/wrappers.proto";

    // See https://protobuf.dev/reference/cpp/api-docs/google.protobuf.any.pb/
    internal static class WellKnownDescriptorFullNames
    {
        /// <summary>
        /// Compared against an enum's full name; this enum gets a prebuilt schema instead of a name
        /// or number schema.
        /// </summary>
        internal const string NullValue = "google.protobuf.NullValue";

        internal const string Any = "google.protobuf.Any";

        internal const string Struct = "google.protobuf.Struct";

        internal const string Value = "google.protobuf.Value";
    }

    // See https://protobuf.dev/reference/protobuf/google.protobuf/.
    internal static readonly IReadOnlySet<string> WellKnownTypeFileNames = new HashSet<string>
    {
        "google/protobuf/any.proto",
        "google/protobuf/api.proto",
        "google/protobuf/duration.proto",
        "google/protobuf/empty.proto",
        "google/protobuf/wrappers.proto",
        "google/protobuf/timestamp.proto",
        "google/protobuf/field_mask.proto",
        "google/protobuf/source_context.proto",
        "google/protobuf/struct.proto",
        "google/protobuf/type.proto"
    };
}
