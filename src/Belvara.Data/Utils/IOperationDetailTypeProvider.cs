/*
 * Maps an invoker name to its operation-with-details type, or to its detail type and request type
 * as a pair.
 */
using System;

namespace Belvara.Data.Utils;

public interface IOperationDetailTypeProvider
{
    Type GetOperationWithDetailsType(string invokerName);

    (Type DetailType, Type RequestType) GetOperationTypes(string invokerName);
}
