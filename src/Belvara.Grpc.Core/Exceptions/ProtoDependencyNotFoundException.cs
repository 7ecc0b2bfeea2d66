using Belvara.Common.Exceptions;
using Belvara.Grpc.Core.Resources;

namespace Belvara.Grpc.Core.Exceptions;

public class ProtoDependencyNotFoundException(string dependency, string fileName)
    : BelvaraException("Dependency " + dependency + " of " + fileName + " not found", Strings.Exceptions_ProtoDependencyNotFound, dependency, fileName);
