/*
 * Client callbacks for import stream list changes, importer state updates and the current list of
 * unimported operations.
 */
using Belvara.Core;
using Belvara.Core.Importer;
using Belvara.UI.Models.ImportStreams;
using Belvara.UI.Models.Operations;

namespace Belvara.UI.ClientServices;

public interface IImporterClientService
{
    Task ImportStreamsChanged(DataEventArgs<List<ImportStream>> data);

    Task ImporterStateChanged(ImporterState state);

    Task UnimportedOperationsChanged(List<Operation> data);
}
