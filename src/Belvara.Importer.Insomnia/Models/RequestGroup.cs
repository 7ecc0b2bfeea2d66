/*
 * Resource subclass the converter builds when "_type" equals this Type constant.
 */
using System.Text.Json.Serialization;

namespace Belvara.Importer.Insomnia.Models;

internal class RequestGroup : Resource
{
    internal const string Type = "request_group";
}
