using Belvara.Core.Api.Projects;
using Belvara.Core.Clipboard;
using Belvara.Data.Api.Models;

namespace Belvara.Core.TextImporter
{
    public partial class TextImporterClipboardObserver(
        ClipboardEvents clipboard,
        IServiceProvider serviceProvider,
        TextImporterEvents events)
        : IActiveProjectSetHook, IDisposable
    {
        /// <summary>
        /// Subscribes on each active project set, so repeated calls add the handler more than once.
        /// </summary>
        public Task ActiveProjectSet(IProject project)
        {
            clipboard.ClipboardContentChanged += ClipboardContentChanged;
            return Task.CompletedTask;
        }


        /// <summary>
        /// Removes one subscription only.
        /// </summary>
        public void Dispose()
        {
            clipboard.ClipboardContentChanged -= ClipboardContentChanged;
        }
    }
}
