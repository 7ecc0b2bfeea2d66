/*
 * Raises DirectorySettingsChanged for a settings path, with a flag telling whether the change came
 * from outside the app.
 */
using System;

namespace Belvara.Core.DirectorySettings
{
    public class DirectorySettingsEvents
    {
        public event EventHandler<DataEventArgs<string>>? DirectorySettingsChanged;

        internal void OnDirectorySettingsChanged(string path, bool external)
        {
            var e = new DataEventArgs<string>(path, external);
            DirectorySettingsChanged?.Invoke(this, e);
        }
    }
}
