/*
 * Metadata for objects exposed to Scriban templates, plus documentation built from a parent name
 * and a member name.
 */
namespace Belvara.Core.Models.Templating
{
    internal interface IBelvaraScribanObject
    {
        string Details { get; }

        bool Deprecated { get; }

        bool Hidden { get; }

        string BuildDocumentation(string parentName, string name);
    }
}
