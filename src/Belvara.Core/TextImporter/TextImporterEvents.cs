/*
 * Turns a detected text import into a TextImportOpportunityDetected event, with the text and
 * importer names wrapped in one TextImportOpportunity.
 */
namespace Belvara.Core.TextImporter
{
    public class TextImporterEvents
    {
        public event EventHandler<DataEventArgs<TextImportOpportunity>>? TextImportOpportunityDetected;

        internal void OnTextImportOpportunityDetected(
            string text,
            IReadOnlyCollection<string> importerNames,
            bool external)
        {
            // The external flag is not stored in the opportunity record; it goes to the
            // DataEventArgs beside it.
            TextImportOpportunityDetected?.Invoke(this,
                new DataEventArgs<TextImportOpportunity>(new TextImportOpportunity(text, importerNames), external));
        }
    }
}
