// Stands in for the phone's web view (Android's WebView with its CookieManager, behind the Forms WebView renderer
// and the renderer of the app's HybridWebView): loads pages over HTTP, runs their scripts (AngleSharp + AngleSharp.Js),
// keeps cookies in one jar, submits forms, raises Navigating/Navigated for each URL, answers EvaluateJavaScriptAsync
// and hands the page's invokeCSharpAction(data) calls to HybridWebView.InvokeAction.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Browser;
using AngleSharp.Common;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Io;
using AngleSharp.Js;
using AngleSharp.Scripting;
using QuadaFen.Controls;
using Xamarin.Forms;

namespace QuadaFen.Host
{
    /// <summary>
    /// The phone's cookie store: one jar for every web view; the cookie savers write it to and read it from the
    /// data folder.
    /// </summary>
    public sealed class CookieJar : ICookieProvider
    {
        record StoredCookie(string Name, string Value, string Domain, string Path, DateTime Expires, bool Secure, bool HttpOnly);

        public CookieContainer Container { get; } = new CookieContainer();

        static string FilePath => Path.Combine(Xamarin.Essentials.Platform.DataDirectory, "cookies.json");

        /// <summary>
        /// The header this returns includes HttpOnly cookies, and AngleSharp answers a page's
        /// document.cookie through this provider too, so scripts here can read HttpOnly cookies
        /// that a browser keeps out of document.cookie.
        /// </summary>
        public string GetCookie(Url url) => Container.GetCookieHeader(new Uri(url.Href));

        public void SetCookie(Url url, string value)
        {
            try
            {
                Container.SetCookies(new Uri(url.Href), value);
            }
            catch (CookieException)
            {
                // a browser ignores a cookie it cannot read
            }
        }

        public void Save()
        {
            var cookies = Container.GetAllCookies().Where(c => !c.Expired)
                .Select(c => new StoredCookie(c.Name, c.Value, c.Domain, c.Path, c.Expires, c.Secure, c.HttpOnly));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(cookies));
        }

        public void Load()
        {
            if (!File.Exists(FilePath))
            {
                return;
            }
            foreach (var c in JsonSerializer.Deserialize<List<StoredCookie>>(File.ReadAllText(FilePath)))
            {
                if (c.Expires == DateTime.MinValue || c.Expires > DateTime.Now)
                {
                    Container.Add(new Cookie(c.Name, c.Value, c.Path, c.Domain) { Expires = c.Expires, Secure = c.Secure, HttpOnly = c.HttpOnly });
                }
            }
        }

        public void Clear()
        {
            foreach (Cookie cookie in Container.GetAllCookies())
            {
                cookie.Expired = true;
            }
            File.Delete(FilePath);
        }
    }

    /// <summary>The pages' scripts, timers and events run on the UI thread, one task at a time.</summary>
    sealed class UiEventLoop : IEventLoop
    {
        readonly UiLoop loop;

        public UiEventLoop(UiLoop loop) => this.loop = loop;

        public ICancellable Enqueue(Action<CancellationToken> action, TaskPriority priority)
        {
            var task = new LoopTask();
            loop.Post(_ => task.Run(action), null);
            return task;
        }

        public void Spin()
        {
        }

        /// <summary>
        /// Does nothing here, so tasks already posted still run after AngleSharp asks to cancel
        /// them; AngleSharp's default event loop cancels the tasks it still holds.
        /// </summary>
        public void CancelAll()
        {
        }

        sealed class LoopTask : ICancellable
        {
            readonly CancellationTokenSource cancel = new();

            public bool IsRunning { get; private set; }

            public bool IsCompleted { get; private set; }

            public void Cancel() => cancel.Cancel();

            public void Run(Action<CancellationToken> action)
            {
                if (!cancel.IsCancellationRequested)
                {
                    IsRunning = true;
                    action(cancel.Token);
                }
                IsRunning = false;
                IsCompleted = true;
            }
        }
    }

    /// <summary>The renderer of one Forms WebView: a browsing context that loads what the WebView's Source names.</summary>
    public sealed class WebViewRenderer : IWebViewDelegate, INavigationHandler
    {
        static readonly ConditionalWeakTable<WebView, WebViewRenderer> Renderers = new();

        readonly WebView view;
        readonly PhoneHost host;
        readonly IBrowsingContext context;
        readonly JsScriptingService scripting;
        readonly List<string> history = new();
        int position = -1;
        bool ignoreSourceChange;

        public IDocument Document { get; private set; }

        public string Url => Document?.Location.Href;

        public static WebViewRenderer Of(WebView view) => Renderers.TryGetValue(view, out var renderer) ? renderer : null;

        public static void Attach(WebView view, PhoneHost host)
        {
            if (Of(view) == null)
            {
                Renderers.Add(view, new WebViewRenderer(view, host));
            }
        }

        WebViewRenderer(WebView view, PhoneHost host)
        {
            this.view = view;
            this.host = host;
            var config = Configuration.Default
                .With((object)this)
                .With((object)host.Cookies)
                .WithDefaultLoader(new LoaderOptions { IsResourceLoadingEnabled = true })
                .WithJs()
                .WithEventLoop(new UiEventLoop(host.Loop));
            context = BrowsingContext.New(config);
            scripting = context.GetService<JsScriptingService>();
            if (view is HybridWebView hybrid)
            {
                // The bridge the H5 pages call; the app's handler runs on the UI thread.
                scripting.External["invokeCSharpAction"] = new Action<string>(data => Device.BeginInvokeOnMainThread(() =>
                {
                    SyncLocation();
                    hybrid.InvokeAction(data);
                }));
                hybrid._SaveCookieRequested += (s, e) => host.Cookies.Save();
                hybrid._LoadCookieRequested += (s, e) => host.Cookies.Load();
            }
            view.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName && !ignoreSourceChange)
                {
                    view.Source?.Load(this);
                }
            };
            view.EvaluateJavaScriptRequested += script => Task.FromResult(Evaluate(script));
            view.EvalRequested += (s, e) => Evaluate(e.Script);
            view.GoBackRequested += (s, e) => Go(-1);
            view.GoForwardRequested += (s, e) => Go(1);
            view.ReloadRequested += (s, e) => Go(0);
            view.Source?.Load(this);
        }

        public void LoadUrl(string url) => Report(NavigateAsync(url, System.Net.Http.HttpMethod.Get, null, null, WebNavigationEvent.NewPage));

        public void LoadHtml(string html, string baseUrl)
        {
            host.BeginBusy();
            Report(ShowAsync(html, baseUrl ?? "about:blank", "text/html", WebNavigationEvent.NewPage).ContinueWith(t =>
            {
                host.EndBusy();
                return t;
            }).Unwrap());
        }

        /// <summary>A page that fails to load or run is printed, as a browser's console would show it.</summary>
        void Report(Task task) => task.ContinueWith(t => host.Print("web error: " + t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);

        void Go(int step)
        {
            SyncLocation();
            if (position + step < 0 || position + step >= history.Count)
            {
                return;
            }
            position += step;
            if (step != 0 && SameDocument(history[position]))
            {
                ChangeHash(history[position]);
                history[position] = Document.Location.Href;
                FinishedInPage(history[position]);
                return;
            }
            Report(NavigateAsync(history[position], System.Net.Http.HttpMethod.Get, null, null,
                step < 0 ? WebNavigationEvent.Back : step > 0 ? WebNavigationEvent.Forward : WebNavigationEvent.Refresh));
        }

        static string WithoutFragment(string url) => url.Split('#')[0];

        bool SameDocument(string url) => Document != null && (url + Document.Location.Href).Contains('#')
            && WithoutFragment(url) == WithoutFragment(Document.Location.Href);

        /// <summary>A move within the page (another #fragment): the page is told by a hashchange event.</summary>
        void ChangeHash(string url)
        {
            Document.Location.Hash = url.Contains('#') ? url.Substring(url.IndexOf('#')) : "";
            Document.DefaultView.Dispatch(new AngleSharp.Dom.Events.Event("hashchange", false, false));
            UpdateCanGo();
        }

        /// <summary>Moves the page made within itself (location.hash = ...) go into the history, as a browser's do.</summary>
        void SyncLocation()
        {
            var href = Document?.Location.Href;
            if (href == null || position < 0 || href == history[position])
            {
                return;
            }
            history.RemoveRange(position + 1, history.Count - position - 1);
            history.Add(href);
            position = history.Count - 1;
            UpdateCanGo();
            FinishedInPage(href);
        }

        /// <summary>Android's WebView ends a move within the page with onPageFinished too (no onPageStarted), so the
        /// Forms renderer names the new URL in Source and raises Navigated.</summary>
        void FinishedInPage(string url)
        {
            ignoreSourceChange = true;
            ((IElementController)view).SetValueFromRenderer(WebView.SourceProperty, new UrlWebViewSource { Url = url });
            ignoreSourceChange = false;
            host.Print($"web: {url} \"{Document.Title}\"");
            view.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Success));
        }

        void UpdateCanGo()
        {
            ((IWebViewController)view).CanGoBack = position > 0;
            ((IWebViewController)view).CanGoForward = position < history.Count - 1;
        }

        bool INavigationHandler.SupportsProtocol(string protocol) => protocol == "http" || protocol == "https";

        /// <summary>Navigations the page starts itself: links, form submissions, location changes.</summary>
        async Task<IDocument> INavigationHandler.NavigateAsync(DocumentRequest request, CancellationToken cancel)
        {
            byte[] body = null;
            if (request.Body != null)
            {
                var buffer = new MemoryStream();
                await request.Body.CopyToAsync(buffer, cancel);
                body = buffer.ToArray();
            }
            var method = request.Method == AngleSharp.Io.HttpMethod.Post ? System.Net.Http.HttpMethod.Post : System.Net.Http.HttpMethod.Get;
            // AngleSharp may call from a worker thread; a web view raises its events on the UI thread.
            var done = new TaskCompletionSource<IDocument>();
            host.Loop.Post(async _ =>
            {
                try
                {
                    SyncLocation();
                    if (method == System.Net.Http.HttpMethod.Get && SameDocument(request.Target.Href))
                    {
                        ChangeHash(request.Target.Href);
                        SyncLocation();
                        done.SetResult(Document);
                        return;
                    }
                    done.SetResult(await NavigateAsync(request.Target.Href, method, body, request.MimeType, WebNavigationEvent.NewPage) ?? Document);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }, null);
            return await done.Task;
        }

        async Task<IDocument> NavigateAsync(string url, System.Net.Http.HttpMethod method, byte[] body, string mimeType, WebNavigationEvent kind)
        {
            host.BeginBusy();
            try
            {
                // After 20 redirects the loop gives up and returns null without raising Navigated,
                // whereas the phone's web view stops an overlong redirect chain with an error.
                for (int hop = 0; hop < 20; hop++)
                {
                    var navigating = new WebNavigatingEventArgs(kind, new UrlWebViewSource { Url = url }, url);
                    view.SendNavigating(navigating);
                    if (navigating.Cancel)
                    {
                        return null;
                    }
                    var request = new HttpRequestMessage(method, url);
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", mimeType ?? "application/x-www-form-urlencoded");
                    }
                    HttpResponseMessage response;
                    try
                    {
                        response = await host.Http.SendAsync(request);
                    }
                    catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
                    {
                        // As the phone's web view: a page that cannot be reached ends the navigation with an error.
                        var result = ex is TaskCanceledException ? WebNavigationResult.Timeout : WebNavigationResult.Failure;
                        host.Print($"web: {url} -> {result} ({ex.Message})");
                        view.SendNavigated(new WebNavigatedEventArgs(kind, new UrlWebViewSource { Url = url }, url, result));
                        return null;
                    }
                    var status = (int)response.StatusCode;
                    if (status >= 300 && status < 400 && response.Headers.Location != null)
                    {
                        url = new Uri(new Uri(url), response.Headers.Location).AbsoluteUri;
                        if (status != 307 && status != 308)
                        {
                            method = System.Net.Http.HttpMethod.Get;
                            body = null;
                        }
                        continue;
                    }
                    var html = await response.Content.ReadAsStringAsync();
                    return await ShowAsync(html, url, response.Content.Headers.ContentType?.ToString(), kind);
                }
                return null;
            }
            finally
            {
                host.EndBusy();
            }
        }

        async Task<IDocument> ShowAsync(string html, string url, string contentType, WebNavigationEvent kind)
        {
            var document = await context.OpenAsync(r => r.Content(html).Address(url).Header("Content-Type", contentType ?? "text/html"));
            await document.WaitUntilAvailable();
            Document = document;
            if (kind == WebNavigationEvent.NewPage)
            {
                history.RemoveRange(position + 1, history.Count - position - 1);
                history.Add(url);
                position = history.Count - 1;
            }
            else
            {
                history[position] = url;
            }
            // As the Forms renderer does when a page has finished: Source names the page shown, CanGoBack the history.
            ignoreSourceChange = true;
            ((IElementController)view).SetValueFromRenderer(WebView.SourceProperty, new UrlWebViewSource { Url = url });
            ignoreSourceChange = false;
            UpdateCanGo();
            (view as HybridWebView)?._LoadingPage(url, 100);
            host.Print($"web: {url} \"{document.Title}\"");
            view.SendNavigated(new WebNavigatedEventArgs(kind, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Success));
            return document;
        }

        /// <summary>As Android's evaluateJavascript: the script's value as JSON, "null" for undefined or an error.</summary>
        string Evaluate(string script)
        {
            if (Document == null)
            {
                return "null";
            }
            var wrapped = "(function(){try{var s=JSON.stringify((0,eval)(" + JsonSerializer.Serialize(script) + "));"
                + "return s===undefined?'null':s;}catch(e){return 'null';}})()";
            try
            {
                return scripting.EvaluateScript(Document, wrapped, null, null)?.ToString() ?? "null";
            }
            catch (Exception)
            {
                return "null";
            }
            finally
            {
                SyncLocation();
            }
        }

        // ---- what a person sees and touches on the page ----

        IEnumerable<IElement> Controls() => Document == null
            ? Enumerable.Empty<IElement>()
            : Document.QuerySelectorAll("input, select, textarea, button, a[href], [onclick]")
                .Where(e => !(e is IHtmlInputElement i && i.Type == "hidden"));

        public IEnumerable<string> Describe()
        {
            if (Document == null)
            {
                yield return "  (loading " + (view.Source as UrlWebViewSource)?.Url + ")";
                yield break;
            }
            yield return $"  page {Document.Location.Href} \"{Document.Title}\"";
            foreach (var e in Controls())
            {
                var key = string.IsNullOrEmpty(e.Id) ? e.GetAttribute("name") : e.Id;
                var label = string.IsNullOrEmpty(key) ? "" : " " + key;
                switch (e)
                {
                    case IHtmlInputElement input when input.Type == "submit" || input.Type == "button":
                        yield return $"  web button{label} \"{input.Value}\"";
                        break;
                    case IHtmlInputElement input when input.Type == "checkbox" || input.Type == "radio":
                        yield return $"  web {input.Type}{label} [{(input.IsChecked ? "x" : " ")}]";
                        break;
                    case IHtmlInputElement input:
                        yield return $"  web input{label} = \"{(input.Type == "password" ? new string('*', input.Value.Length) : input.Value)}\"";
                        break;
                    case IHtmlTextAreaElement area:
                        yield return $"  web input{label} = \"{area.Value}\"";
                        break;
                    case IHtmlSelectElement select:
                        yield return $"  web select{label} = \"{select.SelectedOptions.FirstOrDefault()?.Text}\" of [{string.Join(" | ", select.Options.Select(o => o.Text))}]";
                        break;
                    default:
                        yield return $"  web {(e is IHtmlAnchorElement ? "link" : "button")}{label} \"{Squeeze(e.TextContent)}\"";
                        break;
                }
            }
            var text = Squeeze(Document.Body?.TextContent ?? "");
            if (text.Length > 0)
            {
                yield return "  text: " + (text.Length > 300 ? text.Substring(0, 300) + "..." : text);
            }
        }

        static string Squeeze(string s) => string.Join(" ", s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));

        static bool Matches(IElement e, string target, bool exact)
        {
            var texts = new[] { e.Id, e.GetAttribute("name"), e.GetAttribute("placeholder"), (e as IHtmlInputElement)?.Value, Squeeze(e.TextContent) };
            return texts.Any(t => !string.IsNullOrEmpty(t)
                && (exact ? string.Equals(t, target, StringComparison.OrdinalIgnoreCase) : t.Contains(target, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Find, Describe and Click work on Controls, which leaves out only inputs of type hidden:
        /// elements hidden by style or by the hidden attribute are still listed, found and clicked
        /// here, though a person on the phone could neither see nor touch them.
        /// </summary>
        public IElement Find(string target, bool forTyping, bool exact) => Controls()
            .Where(e => forTyping == (e is IHtmlInputElement i && i.Type != "submit" && i.Type != "button" && i.Type != "checkbox" && i.Type != "radio"
                || e is IHtmlTextAreaElement || e is IHtmlSelectElement))
            .FirstOrDefault(e => Matches(e, target, exact));

        public void Click(IElement element) => Report(ClickAsync(element));

        async Task ClickAsync(IElement element)
        {
            await ((IHtmlElement)element).DoClickAsync();
            SyncLocation();
        }

        /// <summary>
        /// The whole text is set at once, and then one input event and one change event are fired.
        /// Typing on the phone fires key and input events for each character, and a text field
        /// fires change only when it loses focus.
        /// </summary>
        public void Type(IElement element, string text)
        {
            switch (element)
            {
                case IHtmlInputElement input:
                    input.Value = text;
                    break;
                case IHtmlTextAreaElement area:
                    area.Value = text;
                    break;
                case IHtmlSelectElement select:
                    var option = select.Options.FirstOrDefault(o => string.Equals(o.Text.Trim(), text, StringComparison.OrdinalIgnoreCase) || o.Value == text);
                    if (option != null)
                    {
                        select.Value = option.Value;
                    }
                    break;
            }
            element.Dispatch(new AngleSharp.Dom.Events.Event("input", true, false));
            element.Dispatch(new AngleSharp.Dom.Events.Event("change", true, false));
            SyncLocation();
        }
    }
}
