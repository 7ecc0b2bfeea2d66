/*
 * Publishes importer notifications: changed import streams, running versus idle state, and
 * operations left without an existing import stream. The raising methods are internal, so only
 * code in this assembly fires them. Each raise uses a null-conditional invoke and does nothing
 * when there are no subscribers.
 */
using Belvara.Common;

namespace Belvara.Core.Importer;

public class ImporterEvents
{
    public event EventHandler<DataEventArgs<List<Data.Models.ImportStream>>> ImportStreamsChanged;

    public event EventHandler<DataEventArgs<ImporterState>> ImporterStateChanged;

    public event EventHandler<SimpleDataEventArgs<List<Data.Api.Models.IOperation>>> UnimportedOperationsChanged;

    internal void OnImportStreamsChanged(List<Data.Models.ImportStream> importStreams, bool external)
    {
        var args = new DataEventArgs<List<Data.Models.ImportStream>>(importStreams, external);
        ImportStreamsChanged?.Invoke(this, args);
    }

    /// <summary>
    /// Raises Running immediately and returns a handle whose disposal raises Idle. ImporterService
    /// holds it in a using, so Idle still follows when a run throws.
    /// </summary>
    internal IDisposable SetImportStateRunning()
    {
        OnImporterStateChanged(ImporterState.Running);

        return new DisposableWrapper(() => OnImporterStateChanged(ImporterState.Idle));
    }

    internal void OnUnimportedOperationsChanged(List<Data.Api.Models.IOperation> operations)
    {
        var args = new SimpleDataEventArgs<List<Data.Api.Models.IOperation>>(operations);
        UnimportedOperationsChanged?.Invoke(this, args);
    }

    private void OnImporterStateChanged(ImporterState state)
    {
        // State changes are always reported with external set to false.
        ImporterStateChanged?.Invoke(this, new DataEventArgs<ImporterState>(state, false));
    }
}
