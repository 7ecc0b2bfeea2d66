using System;
using Belvara.Core.Templating;

namespace Belvara.Core.Importer
{
    public sealed partial class ImporterEventListenerService
    {
        private readonly TemplatingEvents _templatingEvents;
        /// <summary>
        /// The provider itself is kept rather than resolved services, so resolution happens where
        /// it is used.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
    }
}
