/*
 * Maps an invoker name to the type used for its directory settings.
 */
using System;

namespace Belvara.Data.Utils;

public interface IDirectorySettingsTypeProvider
{
    Type GetDirectorySettingsType(string invokerName);
}
