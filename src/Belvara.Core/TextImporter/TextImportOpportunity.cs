/*
 * Carries text that can be imported together with the names of the importers that accept it.
 */
namespace Belvara.Core.TextImporter
{
    public record TextImportOpportunity(string Text, IReadOnlyCollection<string> Importers);
}
