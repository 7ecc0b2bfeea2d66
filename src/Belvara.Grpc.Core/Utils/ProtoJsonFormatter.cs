using Google.Protobuf;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Utils;

public class ProtoJsonFormatter(JsonFormatter formatter)
{
    public string Format(IMessage message)
    {
        try
        {
            return formatter.Format(message);
        }
        catch (InvalidOperationException)
        {
            // An Any whose type is not in the registry cannot be written as JSON. The message is
            // then written in the diagnostic form, which shows such values as base64 "@value",
            // below a comment line that says so.
            return "// " + Strings.ProtoJsonSerialization_UnknownAnyTypeComment + Environment.NewLine
                   + JsonFormatter.ToDiagnosticString(message);
        }
    }
}
