/*
 * Base message whose Type is the runtime class name, such as TimingMessage; Historize defaults to
 * true and is left out of JSON.
 */
using System.Text.Json.Serialization;

namespace Belvara.Data.Api.Models;

public abstract class InvokerMessage
{
    public string Type => GetType().Name;
    [JsonIgnore]
    public virtual bool Historize => true;
}
