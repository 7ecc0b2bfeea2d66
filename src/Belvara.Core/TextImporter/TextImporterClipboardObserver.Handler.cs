using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.TextImporter
{
    public partial class TextImporterClipboardObserver
    {
        /// <summary>
        /// Tells listeners about clipboard text only when at least one importer can take it.
        /// </summary>
        private void ClipboardContentChanged(object? sender, DataEventArgs<string> e)
        {
            using var scope = serviceProvider.CreateScope();
            var importers = scope.ServiceProvider.GetRequiredService<TextImporterService>().CanImport(e.Data).ToList();
            if (importers.Count > 0)
            {
                events.OnTextImportOpportunityDetected(e.Data, importers, e.External);
            }
        }
    }
}
