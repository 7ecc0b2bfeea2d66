/*
 * Routing for end-to-end tests. The first initial navigation loads the test URL into the window
 * instead of the app route. Later ones go through the client router rather than loading a URL into
 * the window.
 */
using Belvara.UI.ClientServices;
using SpiderEye;

namespace Belvara.UI.Utils.E2ETest;

public class E2ETestRoutingUtil : RoutingUtil
{
    private readonly IRouterClientService _angularRouter;
    private bool _initialNavigationDone;

    public E2ETestRoutingUtil(
        IRouterClientService angularRouter)
        : base(angularRouter)
    {
        _angularRouter = angularRouter;
    }

    public override void NavigateInitialToLaunch(Window window)
    {
        if (OpenTestUrlIfNeeded(window)) return;
        _angularRouter.Navigate("/launch");
    }

    public override void NavigateInitialToProject(Window window, bool initial)
    {
        if (OpenTestUrlIfNeeded(window)) return;
        _angularRouter.Navigate("/main/" + (initial ? "initial" : "welcome"));
    }

    private bool OpenTestUrlIfNeeded(Window window)
    {
        // Only the first call loads the test URL, because the flag is never reset.
        if (_initialNavigationDone) return false;
        window.LoadUrl(E2ETestUtil.TestUrl);
        _initialNavigationDone = true;
        return true;
    }
}
