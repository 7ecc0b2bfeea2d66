/*
 * Declares the environment events and service provider fields for the partial
 * AuthEnvironmentObserver class.
 */
using System;
using Belvara.Core.Environments;

namespace Belvara.Core.Auth
{
    public partial class AuthEnvironmentObserver
    {
        private readonly EnvironmentEvents _environmentEvents;
        private readonly IServiceProvider _serviceProvider;
    }
}
