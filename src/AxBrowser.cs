/*
 * Hosts one WebView2 control that keeps its user data in the session folder, and puts a DevTools
 * driver over its page. InitBrowser must run first: it creates the CoreWebView2 and loads the
 * opening URL. InitDriver reads WebView.CoreWebView2, so it needs that step done.
 * NavigateAndWaitAsync is used by both of them and by the form, and the four events let the form
 * follow each stage.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    // The tool's browser: a WebView2 on the session's profile folder and the driver over its page.
    public class AxBrowser
    {
        public ObsalinBrowserConfig Cfg { get; }
        public Microsoft.Web.WebView2.WinForms.WebView2 WebView { get; }
        public WebView2DevToolsContext Driver { get; private set; }
        public event Action BrowserInitiated;
        public event Action BrowserReady;
        public event Action DriverInitiated;
        public event EventHandler<ObsalinEventArgs> ResponseFiltered;

        public AxBrowser(ObsalinBrowserConfig cfg)
        {
            Cfg = cfg;
            // AllowImages is a lambda, so it reads Cfg.IsAllowImages each time it is evaluated,
            // and a later change to the config is seen without building a new control.
            WebView = new Microsoft.Web.WebView2.WinForms.WebView2
            {
                Dock = DockStyle.Fill,
                CreationProperties = new CoreWebView2CreationProperties { UserDataFolder = cfg.SessionFolder },
                AllowImages = () => Cfg.IsAllowImages
            };
        }

        public async Task InitBrowser()
        {
            BrowserInitiated?.Invoke();
            // NavigateAndWaitAsync calls WebView.CoreWebView2.Navigate, so the core must exist
            // before the opening URL is loaded.
            await WebView.EnsureCoreWebView2Async();
            await NavigateAndWaitAsync(Cfg.OpeningUrl, 30000);
            BrowserReady?.Invoke();
        }

        public Task InitDriver() => InitDriver("");

        public async Task InitDriver(string url)
        {
            // An empty or null url skips navigation, and the driver attaches to whatever page is
            // already loaded.
            if (!string.IsNullOrEmpty(url))
                await NavigateAndWaitAsync(url, 30000);
            Driver = await WebView.CoreWebView2.CreateDevToolsContextAsync();
            DriverInitiated?.Invoke();
        }

        public async Task NavigateAndWaitAsync(string url, int timeoutMs)
        {
            var loaded = new TaskCompletionSource<bool>();
            // TrySetResult ignores every call after the first, so a NavigationCompleted that fires
            // again does not throw.
            EventHandler<CoreWebView2NavigationCompletedEventArgs> onLoaded = (s, e) => loaded.TrySetResult(e.IsSuccess);
            WebView.NavigationCompleted += onLoaded;
            try
            {
                WebView.CoreWebView2.Navigate(url);
                // Returns after the first completed navigation or after timeoutMs, whichever comes
                // first. A timeout or a failed load does not throw, so callers carry on either
                // way; for example, 30000 gives up waiting after 30 seconds.
                await Task.WhenAny(loaded.Task, Task.Delay(timeoutMs));
            }
            finally
            {
                // Unhooked in finally, so each call leaves no handler behind, even if Navigate
                // throws.
                WebView.NavigationCompleted -= onLoaded;
            }
        }

        public void DisposeBrowser()
        {
            // The driver is released before the control it runs on.
            Driver?.DisposeAsync();
            WebView.Dispose();
        }
    }
}
