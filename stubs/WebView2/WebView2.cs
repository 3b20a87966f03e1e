// Stand-in for Microsoft.Web.WebView2 (WinForms control, CoreWebView2) and WebView2.DevTools.Dom: drives Debian's headless Chromium over the DevTools protocol.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebView2.DevTools.Dom;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2CreationProperties
    {
        public string UserDataFolder { get; set; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        internal CoreWebView2NavigationCompletedEventArgs(bool ok) => IsSuccess = ok;
        public bool IsSuccess { get; }
    }

    public class CoreWebView2
    {
        internal readonly ClientWebSocket Ws = new();
        internal WinForms.WebView2 Owner;
        internal Process DevTools;
        internal int Port;
        internal string Target;
        readonly ConcurrentDictionary<int, TaskCompletionSource<JObject>> calls = new();
        readonly SemaphoreSlim gate = new(1);
        int nextId;
        bool failed;

        internal CoreWebView2() { }

        public string Source { get; private set; } = "about:blank";

        public void Navigate(string uri) => Go("Page.navigate", new JObject { ["url"] = uri });

        /// <summary>
        /// DevTools opens as a second Chromium process pointed at the page's inspector URL rather
        /// than as the browser's own DevTools window, and IsDevToolsActive only checks whether that
        /// process is still running.
        /// </summary>
        public void OpenDevToolsWindow() => DevTools = Owner.Launch("", Owner.TempDir(),
            $"http://127.0.0.1:{Port}/devtools/inspector.html?ws=127.0.0.1:{Port}/devtools/page/{Target}");

        // CDP error: InvalidOperationException; JS exception: Exception.
        internal async Task<JObject> Send(string method, JObject args = null)
        {
            var id = Interlocked.Increment(ref nextId);
            var tcs = calls[id] = new TaskCompletionSource<JObject>(TaskCreationOptions.RunContinuationsAsynchronously);
            var msg = new JObject { ["id"] = id, ["method"] = method, ["params"] = args ?? new JObject() }.ToString(Formatting.None);
            var bytes = new ArraySegment<byte>(Encoding.UTF8.GetBytes(msg));
            await gate.WaitAsync().ConfigureAwait(false);
            try { await Ws.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false); }
            finally { gate.Release(); }
            if (await Task.WhenAny(tcs.Task, Task.Delay(30000)).ConfigureAwait(false) != tcs.Task)
                throw new TimeoutException(method + " timed out");
            var res = await tcs.Task.ConfigureAwait(false);
            if (res["error"] is JObject e)
                throw new InvalidOperationException($"{method}: {e["message"]} {e["data"]}".Trim());
            var r = (JObject)res["result"];
            if (r["exceptionDetails"] is JObject x)
                throw new Exception($"{method}: {x["text"]} {x["exception"]?["description"]}".Trim());
            return r;
        }

        internal async void Loop()
        {
            var buf = new byte[1 << 16];
            var ms = new MemoryStream();
            try
            {
                while (true)
                {
                    var r = await Ws.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None).ConfigureAwait(false);
                    if (r.MessageType == WebSocketMessageType.Close)
                        break;
                    ms.Write(buf, 0, r.Count);
                    if (!r.EndOfMessage)
                        continue;
                    var m = JObject.Parse(Encoding.UTF8.GetString(ms.ToArray()));
                    ms.SetLength(0);
                    if (m["id"] != null && calls.TryRemove((int)m["id"], out var tcs))
                        tcs.TrySetResult(m);
                    else
                        OnEvent((string)m["method"], m["params"] as JObject ?? new JObject());
                }
            }
            catch { }
            foreach (var tcs in calls.Values)
                tcs.TrySetException(new Exception("DevTools connection closed"));
        }

        void OnEvent(string method, JObject p)
        {
            var frame = p["frame"];
            if (method == "Page.frameNavigated" && frame["parentId"] == null)
                Source = (string)frame["url"] + (string)frame["urlFragment"];
            else if (method == "Page.navigatedWithinDocument" && (string)p["frameId"] == Target)
                Source = (string)p["url"];
            else if (method == "Page.loadEventFired")
            {
                Owner.Loaded(!failed);
                failed = false;
            }
            else if (method == "Fetch.requestPaused")
                _ = Send("Fetch.failRequest", new JObject { ["requestId"] = p["requestId"], ["errorReason"] = "BlockedByClient" });
        }

        internal async void Go(string method, JObject args)
        {
            // AllowImages is a member the real control lacks; when it returns false, image
            // requests are paused through Fetch and failed as BlockedByClient in OnEvent.
            var allow = Owner.AllowImages?.Invoke() ?? true;
            var images = new JObject { ["patterns"] = new JArray(new JObject { ["resourceType"] = "Image" }) };
            try
            {
                await Send(allow ? "Fetch.disable" : "Fetch.enable", allow ? null : images).ConfigureAwait(false);
                var r = await Send(method, args).ConfigureAwait(false);
                failed = r["errorText"] != null;
                if (!failed && args != null && r["loaderId"] == null)
                    Owner.Loaded(true); // same-document: no load event
            }
            catch
            {
                Owner.Loaded(false);
            }
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        readonly List<Process> procs = new();
        readonly string temp = Path.Combine(Path.GetTempPath(), "webview2-" + Guid.NewGuid().ToString("N"));
        Task init;

        public WebView2()
        {
            BackgroundImageLayout = ImageLayout.Zoom;
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Shutdown();
        }

        public CoreWebView2CreationProperties CreationProperties { get; set; }
        public CoreWebView2 CoreWebView2 { get; private set; }
        public Func<bool> AllowImages { get; set; }
        public WebView2DevToolsContext DevToolsContext { get; internal set; }
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        public Uri Source
        {
            get => Uri.TryCreate(CoreWebView2?.Source, UriKind.Absolute, out var u) ? u : null;
            // Setting the source assumes initialization has finished, because CoreWebView2 is null
            // until EnsureCoreWebView2Async completes and this line then throws; the real control
            // starts initialization itself when Source is set.
            set => CoreWebView2.Navigate(value.ToString());
        }

        public Task EnsureCoreWebView2Async() => init ??= Start();

        public void Reload() => CoreWebView2.Go("Page.reload", null);

        async Task Start()
        {
            var dir = CreationProperties?.UserDataFolder;
            var line = new TaskCompletionSource<string>();
            Launch("--headless --disable-gpu --remote-debugging-port=0 --remote-debugging-address=127.0.0.1 --remote-allow-origins=* --window-size=1280,900",
                string.IsNullOrEmpty(dir) ? TempDir() : dir, "about:blank", (s, e) =>
                {
                    if (e.Data == null)
                        line.TrySetException(new Exception("chromium exited"));
                    else if (e.Data.StartsWith("DevTools listening on "))
                        line.TrySetResult(e.Data);
                });
            new CancellationTokenSource(30000).Token.Register(() => line.TrySetException(new TimeoutException("chromium start timed out")));
            var ws = await line.Task.ConfigureAwait(false);
            var port = new Uri(ws.Substring(ws.IndexOf("ws://"))).Port;
            var list = await new WebClient { Proxy = null }.DownloadStringTaskAsync($"http://127.0.0.1:{port}/json/list").ConfigureAwait(false);
            var page = JArray.Parse(list).First(t => (string)t["type"] == "page");
            var core = new CoreWebView2 { Owner = this, Port = port, Target = (string)page["id"] };
            await core.Ws.ConnectAsync(new Uri((string)page["webSocketDebuggerUrl"]), new CancellationTokenSource(30000).Token).ConfigureAwait(false);
            core.Loop();
            foreach (var m in new[] { "Page.enable", "Runtime.enable", "Network.enable" })
                await core.Send(m).ConfigureAwait(false);
            CoreWebView2 = core;
        }

        internal string TempDir() => Directory.CreateDirectory(Path.Combine(temp, Guid.NewGuid().ToString("N"))).FullName;

        internal Process Launch(string flags, string dir, string url, DataReceivedEventHandler onError = null)
        {
            var exe = Environment.GetEnvironmentVariable("CHROMIUM_PATH");
            var args = $"{flags} --no-sandbox --no-first-run --user-data-dir=\"{dir}\" --disable-background-networking --disable-component-update --disable-sync {url}";
            var p = Process.Start(new ProcessStartInfo(string.IsNullOrEmpty(exe) ? "/usr/bin/chromium" : exe, args) { UseShellExecute = false, RedirectStandardError = true });
            procs.Add(p);
            p.ErrorDataReceived += onError;
            p.BeginErrorReadLine();
            return p;
        }

        /// <summary>
        /// The page is not rendered live here: after each load, a PNG screenshot becomes the
        /// control's background image. NavigationCompleted is raised on a thread-pool thread, not
        /// on the UI thread as in the real control.
        /// </summary>
        internal async void Loaded(bool ok)
        {
            _ = Task.Run(() => NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(ok)));
            try
            {
                var r = await CoreWebView2.Send("Page.captureScreenshot", new JObject { ["format"] = "png" }).ConfigureAwait(false);
                var img = Image.FromStream(new MemoryStream(Convert.FromBase64String((string)r["data"])));
                if (IsHandleCreated)
                    BeginInvoke((Action)(() => BackgroundImage = img));
            }
            catch { }
        }

        void Shutdown()
        {
            try { CoreWebView2?.Ws.Abort(); } catch { }
            foreach (var p in procs)
                try { p.Kill(); p.WaitForExit(3000); } catch { }
            procs.Clear();
            try { Directory.Delete(temp, true); } catch { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Shutdown();
            base.Dispose(disposing);
        }
    }
}

namespace WebView2.DevTools.Dom
{
    public static class WebView2DevToolsContextExtensions
    {
        public static Task<WebView2DevToolsContext> CreateDevToolsContextAsync(this CoreWebView2 coreWebView) => Task.FromResult(coreWebView.Owner.DevToolsContext = new WebView2DevToolsContext(coreWebView));
    }

    public class WebView2DevToolsContext
    {
        internal const string XPathFn = "function(x){var r=document.evaluate(x,this,null,XPathResult.ORDERED_NODE_SNAPSHOT_TYPE,null),a=[];"
            + "for(var i=0;i<r.snapshotLength;i++)a.push(r.snapshotItem(i));return a}";
        static int count;
        internal readonly CoreWebView2 Core;
        internal readonly string Group = "dom" + Interlocked.Increment(ref count);

        internal WebView2DevToolsContext(CoreWebView2 core) => Core = core;

        public bool IsDevToolsActive => Core.DevTools?.HasExited == false;

        public Task<HtmlElement[]> XPathAsync(string xpath) => Collect(Core.Send("Runtime.evaluate",
            new JObject { ["expression"] = $"({XPathFn}).call(document,{JsonConvert.ToString(xpath)})", ["objectGroup"] = Group }));

        public async Task<HtmlElement> WaitForXPathAsync(string xpath, int timeout = 30000)
        {
            var sw = Stopwatch.StartNew();
            while (true)
            {
                HtmlElement found = null;
                try { found = (await XPathAsync(xpath).ConfigureAwait(false)).FirstOrDefault(); }
                catch (InvalidOperationException e) when (e.Message.Contains("context")) { }
                if (found != null || sw.ElapsedMilliseconds >= timeout)
                    return found;
                await Task.Delay(100).ConfigureAwait(false);
            }
        }

        public Task ClearBrowserCache() => Core.Send("Network.clearBrowserCache");

        public Task DisposeAsync() => Core.Send("Runtime.releaseObjectGroup", new JObject { ["objectGroup"] = Group });

        internal async Task<HtmlElement[]> Collect(Task<JObject> array)
        {
            var id = (await array.ConfigureAwait(false))["result"]["objectId"];
            var props = await Core.Send("Runtime.getProperties", new JObject { ["objectId"] = id, ["ownProperties"] = true }).ConfigureAwait(false);
            return props["result"].Where(p => int.TryParse((string)p["name"], out _)).OrderBy(p => int.Parse((string)p["name"]))
                .Select(p => new HtmlElement(this, (string)p["value"]["objectId"])).ToArray();
        }
    }

    public class HtmlElement
    {
        readonly WebView2DevToolsContext ctx;
        readonly string id;

        internal HtmlElement(WebView2DevToolsContext ctx, string id) => (this.ctx, this.id) = (ctx, id);

        public Task<HtmlElement[]> XPathAsync(string xpath) => ctx.Collect(Call(WebView2DevToolsContext.XPathFn, false, xpath));

        public Task EvaluateFunctionAsync(string script, params object[] args) => EvaluateFunctionAsync<JToken>(script, args);

        public async Task<T> EvaluateFunctionAsync<T>(string script, params object[] args)
        {
            var v = (await Call(script, true, (args ?? new object[0]).Prepend(this).ToArray()).ConfigureAwait(false))["result"]["value"];
            return v == null || v.Type == JTokenType.Null ? default : v.ToObject<T>();
        }

        Task<JObject> Call(string fn, bool byValue, params object[] args) => ctx.Core.Send("Runtime.callFunctionOn", new JObject
        {
            ["functionDeclaration"] = fn,
            ["objectId"] = id,
            ["arguments"] = new JArray(args.Select(a => a is HtmlElement e ? new JObject { ["objectId"] = e.id }
                : new JObject { ["value"] = a == null ? JValue.CreateNull() : JToken.FromObject(a) })),
            ["awaitPromise"] = true,
            ["returnByValue"] = byValue,
            ["objectGroup"] = ctx.Group
        });
    }
}
