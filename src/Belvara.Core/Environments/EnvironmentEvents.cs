/*
 * Publishes two events about environments: one when the active environment changes and one
 * carrying the full list after any change. Each payload is wrapped in DataEventArgs together with
 * a flag that marks changes from outside the app.
 */
using Belvara.Data.Models;
using System;
using System.Collections.Generic;
using Environment = Belvara.Data.Models.Environment;

namespace Belvara.Core.Environments
{
    public class EnvironmentEvents
    {
        public event EventHandler<DataEventArgs<Environment?>>? ActiveEnvironmentChanged;
        public event EventHandler<DataEventArgs<List<Environment>>>? EnvironmentsChanged;

        internal void OnActiveEnvironmentChanged(Environment? environment)
        {
            // Active-environment changes are always reported with the external flag set to false.
            var e = new DataEventArgs<Environment?>(environment, false);
            ActiveEnvironmentChanged?.Invoke(this, e);
        }

        internal void OnEnvironmentsChanged(List<Environment> environments, bool external)
        {
            var e = new DataEventArgs<List<Environment>>(environments, external);
            EnvironmentsChanged?.Invoke(this, e);
        }
    }
}
