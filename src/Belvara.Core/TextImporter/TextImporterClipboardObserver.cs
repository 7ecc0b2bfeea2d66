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
        /// Subscribes on each active project set, keeping a single handler across repeated calls.
        /// </summary>
        public Task ActiveProjectSet(IProject project)
        {
            clipboard.ClipboardContentChanged -= ClipboardContentChanged;
            clipboard.ClipboardContentChanged += ClipboardContentChanged;
            return Task.CompletedTask;
        }


        /// <summary>
        /// Removes the subscription.
        /// </summary>
        public void Dispose()
        {
            clipboard.ClipboardContentChanged -= ClipboardContentChanged;
        }
    }
}
