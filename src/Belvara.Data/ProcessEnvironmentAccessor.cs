using System.Text.Json;
using Belvara.Common.Utils;

namespace Belvara.Data;

/// <summary>
/// Collects every process environment variable that begins with BELVARA_ENV_ as a JSON object, with
/// the prefix taken off the keys.
/// </summary>
public class ProcessEnvironmentAccessor
{
    private const string VariablePrefix = "BELVARA_ENV_";

    private JsonElement? _values;

    public JsonElement Values
    {
        get
        {
            // The values are built once and cached, so changes to the environment later on are not
            // picked up.
            return this._values ??= JsonUtil.StringKeyValuesToElement(
                EnvironmentUtils.ListWithStrippedPrefix(VariablePrefix));
        }
    }
}
