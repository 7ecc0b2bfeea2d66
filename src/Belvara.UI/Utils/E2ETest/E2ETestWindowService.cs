/*
 * Window service for end-to-end tests: every window made through NewWindow gets useBrowserTitle
 * set to true, whatever the caller passed.
 */
using System;
using Belvara.UI.Resources;
using Belvara.UI.UiServices;
using SpiderEye;

namespace Belvara.UI.Utils.E2ETest;

public class E2ETestWindowService : WindowService
{
    public E2ETestWindowService(IServiceProvider serviceProvider, WindowAccessor windowAccessor, RoutingUtil routingUtil)
        : base(serviceProvider, windowAccessor, routingUtil)
    {
    }

    protected override Window NewWindow(string title, bool useBrowserTitle = false) => base.NewWindow(title, true);
}
