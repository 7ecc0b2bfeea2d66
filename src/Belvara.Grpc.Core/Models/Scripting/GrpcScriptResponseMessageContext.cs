/*
 * Gives scripts one received response: its content, its size, and its position among the call's
 * responses.
 */
using Belvara.Common.XmlDocs;
using Belvara.Grpc.Core.Scripting;

namespace Belvara.Grpc.Core.Models.Scripting;

[BuildXmlDocs]
public class GrpcScriptResponseMessageContext
{
    internal GrpcScriptResponseMessageContext(object content, int size, int index)
    {
        this.content = content;
        this.size = size;
        this.index = index;
    }

    [GrpcScriptingResponseDescriptor]
    public object content { get; }

    public int size { get; }

    public int index { get; }
}
