using Belvara.Common.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Exceptions;

public class MissingImportStreamIdException()
    : BelvaraException("The operation has no import stream", Strings.Exceptions_MissingImportStreamId);
