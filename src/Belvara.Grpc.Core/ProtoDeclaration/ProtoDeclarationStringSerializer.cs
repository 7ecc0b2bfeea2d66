/*
 * Renders one gRPC method as proto source text: a syntax line and package line, imports, a service
 * block holding only this method's rpc, then the messages and enums of the method's own package
 * that its input and output reach. Types from other packages are not written out; they become
 * import lines and are named by their full name. Type bodies come from a queue that fills as
 * fields are written. Types declared inside another message are queued under the message whose
 * field refers to them and are written inside that message's body. Each instance serves a single
 * call made through the static entry point.
 */
using Google.Protobuf.Reflection;
using Belvara.Common.Extensions;
using Belvara.Common.Utils;
using Belvara.Grpc.Core.Extensions;
using Belvara.Grpc.Core.Utils;
using System.Globalization;

namespace Belvara.Grpc.Core.ProtoDeclaration;

public class ProtoDeclarationStringSerializer
{
    private readonly MethodDescriptor _method;

    /// <summary>
    /// Each indent level adds two spaces.
    /// </summary>
    private readonly IndentionStringBuilder _writer = new("  ");

    /// <summary>
    /// Holds the top-level types that are waiting to be written. AppendDescriptors drains it while
    /// AppendField keeps adding to it.
    /// </summary>
    private readonly Queue<DescriptorBase> _descriptorsToProcess = [];
    /// <summary>
    /// Holds nested types keyed by the message whose field referred to them. AppendMessage removes
    /// that message's entry and writes the queued types inside its body.
    /// </summary>
    private readonly Dictionary<MessageDescriptor, Queue<DescriptorBase>> _embeddedDescriptorsToProcessByParent = [];
    /// <summary>
    /// Each descriptor is queued at most once, so a message that refers to itself, or two messages
    /// that refer to each other, are each written only once.
    /// </summary>
    private readonly HashSet<DescriptorBase> _seenDescriptors = [];

    private ProtoDeclarationStringSerializer(MethodDescriptor method)
    {
        _method = method;
    }

    private ServiceDescriptor Service => _method.Service;
    /// <summary>
    /// Every package comparison in this class is made against the method's own file.
    /// </summary>
    private FileDescriptor File => _method.File;

    public static string SerializeDeclaration(MethodDescriptor method)
    {
        var serializer = new ProtoDeclarationStringSerializer(method);
        return serializer.Process();
    }

    /// <summary>
    /// The input and output types are queued only after the service block is closed, so every type
    /// body comes after the service.
    /// </summary>
    private string Process()
    {
        AppendFileHeader();
        AppendImports();

        AppendServiceHeader();
        AppendMethodSignature();
        AppendServiceFooter();

        EnqueueDescriptor(_method.InputType);
        EnqueueDescriptor(_method.OutputType);

        AppendDescriptors();

        return _writer.ToString();
    }

    /// <summary>
    /// Null descriptors, types from another package (these are covered by imports) and descriptors
    /// already seen are dropped. A null containingType sends the type to the top-level queue.
    /// Otherwise the type waits under that message.
    /// </summary>
    private void EnqueueDescriptor(DescriptorBase? descriptor, MessageDescriptor? containingType = null)
    {
        if (descriptor is null
            || !string.Equals(descriptor.File.Package, File.Package, StringComparison.Ordinal)
            || !_seenDescriptors.Add(descriptor))
        {
            return;
        }

        // EnqueueTransientDescriptors never queues a map entry message, so anything queued under
        // one would never be written. The type is therefore moved up to the message that declares
        // the map field.
        if (containingType is not null && containingType.IsMapEntry)
        {
            containingType = containingType.ContainingType;
        }

        if (containingType is null)
        {
            _descriptorsToProcess.Enqueue(descriptor);
            return;
        }

        if (!_embeddedDescriptorsToProcessByParent.TryGetValue(containingType, out var descriptors))
        {
            _embeddedDescriptorsToProcessByParent[containingType] = descriptors = [];
        }
        descriptors.Enqueue(descriptor);
    }

    /// <summary>
    /// For a map field, only the value field is followed, because proto map keys are scalars. A
    /// referenced type that is nested inside another message is queued under the field's own
    /// message. A top-level type goes to the main queue.
    /// </summary>
    private void EnqueueTransientDescriptors(FieldDescriptor field)
    {
        switch (field.FieldType)
        {
            case FieldType.Message when field.IsMap:
                EnqueueTransientDescriptors(field.MapValueField());
                break;
            case FieldType.Message or FieldType.Group:
                EnqueueDescriptor(field.MessageType, field.MessageType.ContainingType is null ? null : field.ContainingType);
                break;
            case FieldType.Enum:
                EnqueueDescriptor(field.EnumType, field.EnumType.ContainingType is null ? null : field.ContainingType);
                break;
        }
    }

    private void AppendFileHeader()
    {
        // Files with any other syntax get no syntax line.
        if (File.Syntax == Syntax.Proto3)
        {
            _writer
                .AppendLine("syntax = \"proto3\";") // only supporting proto3
                .AppendLine();
        }

        if (!string.IsNullOrEmpty(File.Package))
        {
            _writer
                .Append("package ")
                .Append(File.Package)
                .AppendLine(";")
                .AppendLine();
        }
    }

    /// <summary>
    /// Walks the types reachable from the input and output breadth-first, separately from the
    /// writing pass. A type from another package records its file name and is not followed further.
    /// The set removes duplicate names, and the names are written sorted.
    /// </summary>
    private void AppendImports()
    {
        // Possible imports:
        // - descriptor.proto: google/protobuf/descriptor.proto
        // - timestamp.proto: google/protobuf/timestamp.proto
        // - duration.proto: google/protobuf/duration.proto
        // - any.proto: google/protobuf/any.proto
        // - empty.proto: google/protobuf/empty.proto
        // - ...
        var seenDescriptors = new HashSet<DescriptorBase>();
        var descriptors = new Queue<DescriptorBase>();

        descriptors.Enqueue(_method.InputType);
        descriptors.Enqueue(_method.OutputType);

        var imports = new HashSet<string>();

        foreach (var descriptor in descriptors.DequeueAll())
        {
            if (!string.Equals(descriptor.File.Package, File.Package, StringComparison.Ordinal))
            {
                imports.Add(descriptor.File.Name);
                continue;
            }

            if (descriptor is not MessageDescriptor message)
            {
                continue;
            }

            foreach (var field in message.Fields.InDeclarationOrder())
            {
                // The seen set ensures each message or enum type is queued once, which keeps
                // recursive types from looping.
                if (field.FieldType is FieldType.Message or FieldType.Group && seenDescriptors.Add(field.MessageType))
                {
                    descriptors.Enqueue(field.MessageType);
                }
                else if (field.FieldType == FieldType.Enum && seenDescriptors.Add(field.EnumType))
                {
                    descriptors.Enqueue(field.EnumType);
                }
            }
        }

        foreach (var import in imports.OrderBy(x => x))
        {
            _writer
                .Append("import \"")
                .Append(import)
                .AppendLine("\";");
        }

        if (imports.Count > 0)
        {
            _writer.AppendLine();
        }
    }

    private void AppendServiceHeader()
    {
        AppendComment(Service);

        _writer
            .Append("service ")
            .Append(Service.Name)
            .AppendLine(" {")
            .Indent();
    }

    /// <summary>
    /// The output type goes on an indented continuation line. Example: inside the service this
    /// gives "  rpc Get (GetRequest)" followed by "    returns (GetReply);".
    /// </summary>
    private void AppendMethodSignature()
    {
        var inputType = GetTypeName(_method.InputType);
        var outputType = GetTypeName(_method.OutputType);

        AppendComment(_method);

        _writer
            .Append("rpc ")
            .Append(_method.Name)
            .Append(" (")
            .Append(inputType)
            .AppendLine(")");

        _writer
            .Indent()
            .Append("returns (")
            .Append(outputType)
            .AppendLine(");")
            .Dedent();
    }

    private void AppendServiceFooter()
    {
        _writer
            .Dedent()
            .AppendLine("}");
    }

    /// <summary>
    /// Writing a message queues the same-package types its fields use. Top-level ones join this
    /// queue, while nested ones wait for the message that referred to them.
    /// </summary>
    private void AppendDescriptors()
    {
        foreach (var descriptor in _descriptorsToProcess.DequeueAll())
        {
            AppendDescriptor(descriptor);
        }
    }

    private void AppendDescriptor(DescriptorBase descriptor)
    {
        switch (descriptor)
        {
            case MessageDescriptor message:
                AppendMessage(message);
                break;
            case EnumDescriptor enumDescriptor:
                AppendEnum(enumDescriptor);
                break;
        }
    }

    private void AppendEnum(EnumDescriptor enumDescriptor)
    {
        _writer.AppendLine();

        AppendComment(enumDescriptor);

        _writer
            .Append("enum ")
            .Append(enumDescriptor.Name)
            .AppendLine(" {")
            .Indent();

        // Values are written in the descriptor's order, each with its declared number.
        foreach (var enumValue in enumDescriptor.Values)
        {
            AppendComment(enumValue);

            _writer
                .Append(enumValue.Name)
                .Append(" = ")
                .Append(enumValue.Number)
                .AppendLine(";");
        }

        _writer
            .Dedent()
            .AppendLine("}");
    }

    private void AppendMessage(MessageDescriptor message)
    {
        _writer.AppendLine();

        AppendComment(message);

        _writer
            .Append("message ")
            .Append(message.Name)
            .AppendLine(" {")
            .Indent();

        // A oneof is written once, at the position of its first field, and its later fields are
        // skipped. Example: for fields a, b and c in oneof x, then d, the output is a, a blank
        // line, oneof x { b c }, a blank line, then d. A synthetic oneof also sets the flag, so a
        // plain field that follows an optional field gets a blank line before it.
        var seenOneOfs = new HashSet<OneofDescriptor>();
        var writeEmptyLine = false;

        foreach (var field in message.Fields.InDeclarationOrder())
        {
            if (field.ContainingOneof == null)
            {
                if (writeEmptyLine)
                {
                    _writer.AppendLine();
                    writeEmptyLine = false;
                }
                AppendField(field);
            }
            else if (seenOneOfs.Add(field.ContainingOneof))
            {
                AppendOneOf(field.ContainingOneof);
                writeEmptyLine = true;
            }
        }

        // Nested types are written after the message's own fields, inside its braces. Removing the
        // entry stops them from being written again, and a nested message can in turn write types
        // queued under itself.
        if (_embeddedDescriptorsToProcessByParent.Remove(message, out var embeddedDescriptors))
        {
            foreach (var embedded in embeddedDescriptors.DequeueAll())
            {
                AppendDescriptor(embedded);
            }
        }

        _writer
            .Dedent()
            .AppendLine("}");
    }

    private void AppendOneOf(OneofDescriptor oneOf)
    {
        // A synthetic oneof wraps one proto3 optional field, so it is written as a single
        // "optional" field rather than as a block.
        if (oneOf.IsSynthetic)
        {
            AppendField(oneOf.Fields[0], isOptional: true);
            return;
        }

        _writer.AppendLine();

        AppendComment(oneOf);

        _writer
            .Append("oneof ")
            .Append(oneOf.Name)
            .AppendLine(" {")
            .Indent();

        foreach (var field in oneOf.Fields)
        {
            AppendField(field);
        }

        _writer
            .Dedent()
            .AppendLine("}");
    }

    private void AppendField(FieldDescriptor field, bool isOptional = false)
    {
        // Queuing before writing makes referenced types come out in the order of the fields that
        // refer to them.
        EnqueueTransientDescriptors(field);

        AppendComment(field);

        // Map fields are repeated entries in the descriptor, but they are written as map<...>, so
        // they do not get "repeated".
        if (field?.IsRepeated == true && !field.IsMap)
        {
            _writer.Append("repeated ");
        }

        if (isOptional)
        {
            _writer.Append("optional ");
        }

        _writer
            .Append(GetFieldType(field))
            .Append(' ')
            .Append(field.Name)
            .Append(" = ")
            .Append(field.FieldNumber.ToString(CultureInfo.InvariantCulture))
            .AppendLine(";");
    }

    private void AppendComment(DescriptorBase descriptor)
    {
        var comments = descriptor.GetCommentLines();

        if (comments is null)
        {
            return;
        }

        // Each comment line is written on its own "// " line at the current indentation.
        foreach (var comment in comments)
        {
            _writer.Append("// ").AppendLine(comment);
        }
    }

    private string GetFieldType(FieldDescriptor field)
    {
        // A map field is written by recursing into its key and value fields. Example: a string key
        // and a message value named Item give "map<string, Item>".
        if (field.IsMap)
        {
            var keyType = GetFieldType(field.MapKeyField());
            var valueType = GetFieldType(field.MapValueField());
            return $"map<{keyType}, {valueType}>";
        }

        return field.FieldType switch
        {
            FieldType.Double => "double",
            FieldType.Float => "float",
            FieldType.Int64 => "int64",
            FieldType.UInt64 => "uint64",
            FieldType.Int32 => "int32",
            FieldType.Fixed64 => "fixed64",
            FieldType.Fixed32 => "fixed32",
            FieldType.Bool => "bool",
            FieldType.String => "string",
            FieldType.Group => GetTypeName(field.MessageType),
            FieldType.Message => GetTypeName(field.MessageType),
            FieldType.Bytes => "bytes",
            FieldType.UInt32 => "uint32",
            FieldType.SFixed32 => "sfixed32",
            FieldType.SFixed64 => "sfixed64",
            FieldType.SInt32 => "sint32",
            FieldType.SInt64 => "sint64",
            FieldType.Enum => GetTypeName(field.EnumType),
            _ => throw new ArgumentException("Unknown field type " + field.FieldType),
        };
    }

    private string GetTypeName(DescriptorBase descriptor)
    {
        // A type from the method's package is written by its short name, for example "Item". A
        // type from another package uses its full name, for example "google.protobuf.Timestamp",
        // which matches the import written for it.
        if (!string.Equals(descriptor.File.Package, File.Package, StringComparison.Ordinal))
        {
            return descriptor.FullName;
        }
        return descriptor.Name;
    }
}
