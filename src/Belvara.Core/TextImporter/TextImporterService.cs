/*
 * Finds which registered text importer adapters accept a piece of text. It also turns text into an
 * operation through the importer chosen by name and registers that operation with OperationService
 * under a target path.
 */
using Belvara.Core.Api.TextImporter;
using Belvara.Data.Api.Models;
using Belvara.Infra.Adapters;
using Belvara.Core.Operations;

namespace Belvara.Core.TextImporter
{
    public class TextImporterService(
        AdapterProvider<string, ITextImporterAdapter> textImporterAdapters,
        OperationService operationService)
    {
        /// <summary>
        /// This is evaluated lazily, so each enumeration asks every adapter again; an empty
        /// sequence means no importer accepts the text.
        /// </summary>
        public IEnumerable<string> CanImport(string text)
        {
            return textImporterAdapters.All
                .Where(i => i.CanCreateOperation(text))
                .Select(x => x.Key);
        }

        public async Task<IOperation> Import(string importerName, string text, string targetPath)
        {
            var adapter = textImporterAdapters.GetRequiredAdapter(importerName);

            var operation = adapter.CreateOperation(text);
            // The same operation instance that was registered is returned, so callers can follow
            // it.
            await operationService.CreateOperation(operation, targetPath, false);

            return operation;
        }
    }
}
