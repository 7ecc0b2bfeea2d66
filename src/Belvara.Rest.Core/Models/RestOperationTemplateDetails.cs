/*
 * Method and path that a REST template exposes through its Details object.
 */
namespace Belvara.Rest.Core.Models;

public class RestOperationTemplateDetails
{
    public RestOperationTemplateDetails(string method, string path)
    {
        Method = method;
        Path = path;
    }

    public string Method { get; }

    public string Path { get; }
}
