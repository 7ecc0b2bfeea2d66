using Belvara.Common.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Exceptions;

public class ProtoFileDescriptorSetImportException(string path, Exception innerException)
    : BelvaraException(innerException, "Could not read the descriptor set " + path, Strings.Exceptions_ProtoFileDescriptorSetImport, path, innerException.Message);
