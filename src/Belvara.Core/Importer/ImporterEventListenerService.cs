/*
 * Reruns importers when the template context changes. The constructor subscribes to
 * TemplatingEvents. The handler skips the initial load and otherwise calls
 * ImporterService.RunImporters(true) in a new scope. Dispose removes the subscription, and
 * AppStarted does nothing.
 */
using System;
using System.Threading.Tasks;
using Belvara.Core.Api;
using Belvara.Core.Templating;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.Importer
{
    public sealed partial class ImporterEventListenerService : IAppStartedHook, IDisposable
    {
        public ImporterEventListenerService(TemplatingEvents templatingEvents, IServiceProvider serviceProvider)
        {
            _templatingEvents = templatingEvents;
            _serviceProvider = serviceProvider;

            _templatingEvents.TemplateContextChanged += TemplateContextChanged;
        }

        public Task AppStarted()
        {
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _templatingEvents.TemplateContextChanged -= TemplateContextChanged;
        }

        private async void TemplateContextChanged(object sender, TemplatingEventArgs e)
        {
            // The first context load is skipped, so only later changes rerun the importers.
            if (e.IsInitialLoad)
                return;

            await _serviceProvider.RunInNewScopeWithAsyncErrorHandling<ImporterService>(s => s.RunImporters(true));
        }
    }
}
