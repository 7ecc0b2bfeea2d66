/*
 * Acts as the OIDC client's browser. It opens a web window at the start URL on the UI thread and
 * completes a task in one of two ways. If the window navigates under the end URL, the result is
 * success, with that URL as the response. If the window closes first, the result is a user cancel.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using Belvara.UI.UiServices;
using SpiderEye;

namespace Belvara.UI;

public class UiBrowser : IBrowser
{
    private readonly WindowService _windowService;

    public UiBrowser(WindowService windowService)
    {
        _windowService = windowService;
    }

    public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
    {
        var source = new TaskCompletionSource<BrowserResult>();

        var endUrl = new Uri(options.EndUrl);

        // Window creation and event wiring run through Application.Invoke, and the returned task
        // completes only from the handlers set up here.
        Application.Invoke(() =>
        {
            var win = _windowService.OpenWebWindow(new Uri(options.StartUrl));

            var completed = false;

            void HandleNavigation(object? _, NavigatingEventArgs args)
            {
                if (!endUrl.IsBaseOf(args.Url)) return;

                // The flag is set before the window closes, so the Closed handler does not set a
                // second result. Cancelling the navigation keeps the window from loading the
                // callback URL.
                completed = true;
                args.Cancel = true;
                win.Close();
                source.SetResult(new BrowserResult { ResultType = BrowserResultType.Success, Response = args.Url.ToString() });
            }

            win.Navigating += HandleNavigation;
            win.Closed += (_, _) => {
                if (completed) return;
                source.SetResult(new BrowserResult { ResultType = BrowserResultType.UserCancel });
            };
        });

        return source.Task;
    }
}
