/*
 * Reloads auth states whenever the active environment changes. The constructor subscribes to
 * EnvironmentEvents, and each event runs AuthService.LoadAuthStatesForCurrentEnvironment in a
 * newly created scope. Dispose removes the subscription, and AppStarted does nothing.
 */
using System;
using System.Threading.Tasks;
using Belvara.Core.Api;
using Belvara.Core.Environments;
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Core.Auth
{
    public partial class AuthEnvironmentObserver : IAppStartedHook, IDisposable
    {
        public AuthEnvironmentObserver(EnvironmentEvents environmentEvents, IServiceProvider serviceProvider)
        {
            _environmentEvents = environmentEvents;
            _serviceProvider = serviceProvider;

            // Because the subscription is made here, events are observed from construction until
            // Dispose.
            _environmentEvents.ActiveEnvironmentChanged += OnActiveEnvironmentChanged;
        }

        /// <summary>
        /// This is async void because the event delegate returns void, so whoever raises the event
        /// does not wait for the reload.
        /// </summary>
        private async void OnActiveEnvironmentChanged(object sender, DataEventArgs<Data.Models.Environment> e)
        {
            // A new scope is created for each event, so each reload resolves its own AuthService.
            await _serviceProvider.RunInNewScopeWithAsyncErrorHandling<AuthService>(async authService => await authService.LoadAuthStatesForCurrentEnvironment());
        }

        public Task AppStarted()
        {
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _environmentEvents.ActiveEnvironmentChanged -= OnActiveEnvironmentChanged;
        }
    }
}
