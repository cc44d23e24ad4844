// Stands in for the phone itself: the platform head (MainActivity: Forms.Init, the platform services, LoadApplication
// and the lifecycle) and the person holding it (sees the screen, taps, types, presses back). The console (Program.cs)
// and the tests drive the app through this class; every public member may be called from any thread but the UI thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MeldaVo;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using QuadaFen.PlatformServices;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace QuadaFen.Host
{
    public sealed class PhoneOptions
    {
        /// <summary>The server the app talks to (environment variable QUADAFEN_HOST, read by Config).</summary>
        public string Host { get; set; } = "http://127.0.0.1:5080";

        /// <summary>The phone's storage (preferences, secure storage, cookies, files); null keeps the default.</summary>
        public string DataFolder { get; set; }

        /// <summary>Where the camera's pictures come from (JPEG files, in name order).</summary>
        public string CameraFolder { get; set; }

        /// <summary>The user's answer when the app asks for a permission, and the system setting "allow notifications".</summary>
        public PermissionStatus Permission { get; set; } = PermissionStatus.Granted;

        public bool Offline { get; set; }

        public bool DarkSystemTheme { get; set; }

        /// <summary>The installed app's version, as the head reports it.</summary>
        public string Version { get; set; } = "3.0.0.0";

        /// <summary>Where the phone prints what it shows; null prints nothing (Log still records it).</summary>
        public TextWriter Output { get; set; } = Console.Out;
    }

    public sealed class PhoneHost : IDisposable
    {
        static readonly BindablePropertyKey IsFocusedKey = (BindablePropertyKey)typeof(VisualElement)
            .GetField("IsFocusedPropertyKey", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        static readonly Dictionary<Type, FieldInfo[]> NamedFields = new();

        readonly PhoneOptions options;
        readonly TaskCompletionSource stopped = new();
        readonly List<object> dialogs = new();
        readonly List<string> deviceRequests = new();
        readonly object printLock = new();
        List<Page> shown = new();
        string lastScreen;
        long watchedActivity;
        string promptText;
        bool asleep;
        int busy;
        Thread uiThread;
        Timer screenTimer;

        public UiLoop Loop { get; } = new UiLoop();

        public App App { get; private set; }

        public CookieJar Cookies { get; } = new CookieJar();

        public HttpClient Http { get; }

        public PushPlatform Push { get; private set; }

        public OSThemeService Theme { get; private set; }

        public VersionUpdate Updates { get; private set; }

        /// <summary>Every line the phone printed: screens, popups, alerts, device requests, push calls, errors.</summary>
        public List<string> Log { get; } = new();

        public IReadOnlyList<string> DeviceRequests
        {
            get
            {
                lock (printLock)
                {
                    return deviceRequests.ToList();
                }
            }
        }

        /// <summary>Exceptions thrown on the UI thread (e.g. by async-void handlers).</summary>
        public IReadOnlyList<Exception> Errors => Loop.Unhandled;

        /// <summary>The page on the screen (the innermost one: a tab's page, a pushed page, a modal page).</summary>
        public Page CurrentPage => Invoke(() => Chain().LastOrDefault());

        public PopupPage TopPopup => Invoke(() => PopupNavigation.Instance.PopupStack.LastOrDefault());

        /// <summary>An open alert, action sheet or prompt (Forms' AlertArguments, ActionSheetArguments, PromptArguments).</summary>
        public object OpenDialog => Invoke(() => dialogs.LastOrDefault());

        PhoneHost(PhoneOptions options)
        {
            this.options = options;
            // Redirects are not followed here, unlike HttpClientHandler's default: a 3xx response
            // comes back to the caller as it is. The 30-second timeout is shorter than
            // HttpClient's default of 100 seconds.
            Http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies.Container, AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };
        }

        /// <summary>Switches the phone on and starts the app, as the launcher does; returns once the first screen settled.</summary>
        public static PhoneHost Start(PhoneOptions options = null)
        {
            options ??= new PhoneOptions();
            Environment.SetEnvironmentVariable("QUADAFEN_HOST", options.Host);
            if (options.DataFolder != null)
            {
                Platform.DataDirectory = Path.GetFullPath(options.DataFolder);
            }
            // The app's local folder (where its logs go) lies in the phone's storage too.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Platform.DataDirectory, "local")).FullName);
            if (options.CameraFolder != null)
            {
                CrossMedia.CameraFolder = Path.GetFullPath(options.CameraFolder);
            }
            CrossPermissions.Status = options.Permission;
            // A phone started again is a new process: the pages of an earlier app in this one hear no more network changes.
            typeof(Connectivity).GetField(nameof(Connectivity.ConnectivityChanged), BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Connectivity.NetworkAccess = options.Offline ? NetworkAccess.None : NetworkAccess.Internet;
            HttpClient.DefaultProxy = NoNetwork.Instance;
            HttpWatcher.Start();

            var host = new PhoneHost(options);
            var booted = new TaskCompletionSource();
            host.uiThread = new Thread(() => host.Loop.Run(async () =>
            {
                try
                {
                    host.Boot();
                    booted.SetResult();
                }
                catch (Exception ex)
                {
                    booted.SetException(ex);
                    return;
                }
                await host.stopped.Task;
            }))
            { IsBackground = true, Name = "UI thread" };
            host.uiThread.Start();
            booted.Task.GetAwaiter().GetResult();
            host.screenTimer = new Timer(_ => host.WatchScreen(), null, 250, 250);
            host.Settle();
            host.Invoke(host.PrintScreenIfChanged);
            return host;
        }

        /// <summary>What the platform head does when the app starts (on the UI thread).</summary>
        void Boot()
        {
            HeadlessForms.Init(Loop).RequestedTheme = options.DarkSystemTheme ? OSAppTheme.Dark : OSAppTheme.Light;
            HeadlessForms.Services.UriOpened += OnUriOpened;
            HeadlessForms.DialogShown += OnDialog;
            Platform.DeviceRequested += OnDeviceRequested;
            Loop.Error += ex => Print("error on the UI thread: " + ex);
            ConfigureLogging();

            DependencyService.RegisterSingleton<IVersionService>(new VersionService { Version = options.Version });
            DependencyService.RegisterSingleton<IOSThemeService>(Theme = new OSThemeService());
            DependencyService.RegisterSingleton<ICompressImage>(new CompressImage());
            DependencyService.RegisterSingleton<ICookieSaver>(new CookieSaver(Cookies));
            DependencyService.RegisterSingleton<IHybridCookieSaver>(new HybridCookieSaver(Cookies));
            DependencyService.RegisterSingleton<IVersionUpdate>(Updates = new VersionUpdate(Print));
            DependencyService.RegisterSingleton<IQrScanningService>(new QrScanningService());
            DependencyService.RegisterSingleton<IJiguangServicePlatformPrototype>(Push = new PushPlatform(Print) { NotificationsAllowed = options.Permission == PermissionStatus.Granted });
            PopupNavigation.Instance.Pushed += OnPopupPushed;
            PopupNavigation.Instance.Popped += OnPopupPopped;

            // A phone started again is a new process: the app's singletons (AuthService.I, ThemeService.I...) are made anew.
            foreach (var field in typeof(App).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic)).Where(f => f.FieldType == f.DeclaringType && !f.IsInitOnly))
            {
                field.SetValue(null, null);
            }
            // Nor does a page of the earlier app still ask before a back navigation.
            AppShell.PageClosing = null;
            App = new App();
            HeadlessForms.Attach(App);
            App.DescendantAdded += (_, e) =>
            {
                if (e.Element is WebView web)
                {
                    WebViewRenderer.Attach(web, this);
                }
            };
            Loop.Idle = OnIdle;
            Push.StartService();
            App.SendStart();
        }

        /// <summary>The head's log setup: NLog writes to the "logs" folder of the app's local folder.</summary>
        static void ConfigureLogging()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "logs");
            var config = new NLog.Config.LoggingConfiguration();
            config.AddRuleForAllLevels(new NLog.Targets.FileTarget("file") { FileName = Path.Combine(folder, "${shortdate}.log") });
            NLog.LogManager.Configuration = config;
        }

        public void Dispose()
        {
            screenTimer?.Dispose();
            Invoke(() =>
            {
                PopupNavigation.Instance.Pushed -= OnPopupPushed;
                PopupNavigation.Instance.Popped -= OnPopupPopped;
                HeadlessForms.DialogShown -= OnDialog;
                Platform.DeviceRequested -= OnDeviceRequested;
                Loop.Idle = null;
                foreach (var popup in PopupNavigation.Instance.PopupStack.ToList())
                {
                    PopupNavigation.Instance.RemovePageAsync(popup, false);
                }
            });
            stopped.TrySetResult();
            uiThread.Join(5000);
            Http.Dispose();
        }

        // ---- the UI thread ----

        public T Invoke<T>(Func<T> func)
        {
            if (Loop.IsUiThread)
            {
                return func();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Loop.Post(_ =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }, null);
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke(() =>
        {
            action();
            return 0;
        });

        internal void BeginBusy() => Interlocked.Increment(ref busy);

        internal void EndBusy() => Interlocked.Decrement(ref busy);

        bool IsQuiet(int quietMs) => Loop.IsQuiet(quietMs) && busy == 0 && HttpWatcher.InFlight == 0;

        /// <summary>Waits until the UI thread has had nothing to do for quietMs and no request is under way.</summary>
        public bool Settle(int quietMs = 300, int timeoutMs = 20000)
        {
            var until = Environment.TickCount64 + timeoutMs;
            while (Environment.TickCount64 < until)
            {
                if (IsQuiet(quietMs))
                {
                    return true;
                }
                Thread.Sleep(20);
            }
            return false;
        }

        /// <summary>Waits until the condition (checked on the UI thread) holds.</summary>
        public bool WaitFor(Func<PhoneHost, bool> condition, int timeoutMs = 20000)
        {
            var until = Environment.TickCount64 + timeoutMs;
            while (Environment.TickCount64 < until)
            {
                if (Invoke(() => condition(this)))
                {
                    return true;
                }
                Thread.Sleep(50);
            }
            return false;
        }

        public void Print(string line)
        {
            lock (printLock)
            {
                Log.Add(line);
                options.Output?.WriteLine(line);
            }
        }

        void OnUriOpened(Uri uri) => OnDeviceRequested(null, "browser: " + uri);

        void OnDeviceRequested(object sender, string request)
        {
            lock (printLock)
            {
                deviceRequests.Add(request);
            }
            Print("device: " + request);
        }

        void OnDialog(object args)
        {
            dialogs.Add(args);
            promptText = null;
            Print(args switch
            {
                AlertArguments a => $"alert: \"{a.Title}\" {a.Message} [{a.Accept}] [{a.Cancel}]",
                ActionSheetArguments s => $"action sheet: \"{s.Title}\" [{string.Join("] [", Enumerable.Prepend(s.Buttons, s.Destruction).Append(s.Cancel).Where(b => b != null))}]",
                PromptArguments p => $"prompt: \"{p.Title}\" {p.Message} [{p.Accept}] [{p.Cancel}]",
                _ => "dialog",
            });
        }

        void OnPopupPushed(object sender, PopupNavigationEventArgs e) =>
            Print($"popup: {e.Page.GetType().Name} {string.Join(" | ", Walk(e.Page).Select(Text).Where(t => !string.IsNullOrEmpty(t)))}{OffUiThread()}");

        void OnPopupPopped(object sender, PopupNavigationEventArgs e) => Print($"popup closed: {e.Page.GetType().Name}{OffUiThread()}");

        /// <summary>A phone refuses to touch its views from another thread than the UI thread; the host says so.</summary>
        string OffUiThread() => Loop.IsUiThread ? "" : " (OFF THE UI THREAD: a phone would throw here)" + Environment.NewLine
            + string.Join(Environment.NewLine, Environment.StackTrace.Split(Environment.NewLine).Where(l => l.Contains(" QuadaFen.") && !l.Contains("QuadaFen.Host.")));

        /// <summary>The renderer's bookkeeping once the UI thread is free: the pages on screen get Appearing (the ones
        /// that left get Disappearing) and each web view gets its renderer.</summary>
        void OnIdle()
        {
            var chain = Chain().Where(p => !(p is Shell)).ToList();
            foreach (var page in Enumerable.Reverse(shown).Except(chain))
            {
                page.SendDisappearing();
            }
            foreach (var page in chain)
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
            shown = chain;
            foreach (var root in chain.Cast<Element>().Concat(PopupNavigation.Instance.PopupStack))
            {
                foreach (var web in root.Descendants().OfType<WebView>())
                {
                    WebViewRenderer.Attach(web, this);
                }
            }
        }

        /// <summary>Prints the screen when the app has settled on something new.</summary>
        void WatchScreen()
        {
            var activity = Loop.LastActivity;
            if (activity != watchedActivity && IsQuiet(250))
            {
                watchedActivity = activity;
                Loop.PostQuiet(PrintScreenIfChanged);
            }
        }

        void PrintScreenIfChanged()
        {
            var screen = ScreenText();
            if (screen != lastScreen)
            {
                lastScreen = screen;
                Print(screen);
            }
        }

        // ---- what is on the screen ----

        /// <summary>The pages shown, outermost first: e.g. Shell, a tabbed page, its current tab; or a modal page.</summary>
        List<Page> Chain()
        {
            var chain = new List<Page>();
            var main = App?.MainPage;
            if (main == null)
            {
                return chain;
            }
            var modals = main.Navigation.ModalStack;
            var page = modals.Count > 0 ? modals[modals.Count - 1] : main;
            while (page != null)
            {
                chain.Add(page);
                page = page switch
                {
                    Shell shell => shell.CurrentPage,
                    NavigationPage navigation => navigation.CurrentPage,
                    TabbedPage tabs => tabs.CurrentPage,
                    FlyoutPage flyout => flyout.Detail,
                    _ => null,
                };
            }
            return chain;
        }

        /// <summary>The visible elements under root, without the pages inside it.</summary>
        static IEnumerable<Element> Walk(Element root)
        {
            if (root is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            yield return root;
            foreach (var child in ((IElementController)root).LogicalChildren)
            {
                if (child is Page)
                {
                    continue;
                }
                foreach (var element in Walk(child))
                {
                    yield return element;
                }
            }
        }

        /// <summary>The x:Name of each element: the fields that the app's pages and views keep for them.</summary>
        static Dictionary<object, string> Names(IEnumerable<Element> roots)
        {
            var names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
            var forms = typeof(Element).Assembly;
            foreach (var owner in roots.SelectMany(r => Enumerable.Prepend(r.Descendants(), r)).Where(e => e.GetType().Assembly != forms))
            {
                if (!NamedFields.TryGetValue(owner.GetType(), out var fields))
                {
                    var list = new List<FieldInfo>();
                    for (var type = owner.GetType(); type != null && type.Assembly != forms; type = type.BaseType)
                    {
                        list.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(f => typeof(BindableObject).IsAssignableFrom(f.FieldType) && !f.Name.StartsWith("<")));
                    }
                    NamedFields[owner.GetType()] = fields = list.ToArray();
                }
                foreach (var field in fields)
                {
                    if (field.GetValue(owner) is object value && !names.ContainsKey(value))
                    {
                        names[value] = field.Name;
                    }
                }
            }
            // A control without an x:Name is known by its kind and number on its page (entry2: the page's second entry).
            foreach (var root in roots)
            {
                var counts = new Dictionary<string, int>();
                foreach (var element in Walk(root))
                {
                    if (Kind(element) is string kind)
                    {
                        counts[kind] = counts.GetValueOrDefault(kind) + 1;
                        names.TryAdd(element, kind + counts[kind]);
                    }
                }
            }
            return names;
        }

        static string Kind(Element e) => e switch
        {
            Entry => "entry",
            Editor => "editor",
            SearchBar => "search",
            Picker => "picker",
            DatePicker => "date",
            TimePicker => "time",
            RefreshView => "refresh",
            _ => null,
        };

        /// <summary>On a phone a disabled layout's children take no input either.</summary>
        static bool IsEnabled(Element e)
        {
            for (; e != null && !(e is Page); e = e.Parent)
            {
                if (e is VisualElement { IsEnabled: false })
                {
                    return false;
                }
            }
            return true;
        }

        static string Text(Element e) => e switch
        {
            Button b => string.IsNullOrEmpty(b.Text) ? Source(b.ImageSource) : b.Text,
            ImageButton ib => Source(ib.Source),
            Label l => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text,
            Entry en => en.IsPassword ? new string('*', en.Text?.Length ?? 0) : en.Text,
            Editor ed => ed.Text,
            SearchBar sb => sb.Text,
            RadioButton r => r.Content?.ToString(),
            Image i => Source(i.Source),
            ToolbarItem t => string.IsNullOrEmpty(t.Text) ? Source(t.IconImageSource) : t.Text,
            Page p => p.Title,
            BaseShellItem s => s.Title,
            _ => null,
        };

        static string Source(ImageSource source) => source switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            null => null,
            _ => source.GetType().Name,
        };

        /// <summary>The texts a person can tap or type by: the element's text, its spans, its placeholder.</summary>
        static IEnumerable<string> Texts(object e)
        {
            if (e is Element element)
            {
                yield return Text(element);
            }
            if (e is Label { FormattedText: not null } label)
            {
                foreach (var span in label.FormattedText.Spans)
                {
                    yield return span.Text;
                }
            }
            // A placeholder shows only while its field is empty.
            yield return e switch
            {
                Entry en when string.IsNullOrEmpty(en.Text) => en.Placeholder,
                Editor ed when string.IsNullOrEmpty(ed.Text) => ed.Placeholder,
                SearchBar sb when string.IsNullOrEmpty(sb.Text) => sb.Placeholder,
                Picker p when p.SelectedIndex < 0 => p.Title,
                // A switch without a name is known as the screen shows it.
                Switch => "switch",
                _ => null,
            };
        }

        static bool HasTap(Element e) =>
            e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
            || e is Label { FormattedText: not null } l && l.FormattedText.Spans.Any(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any());

        static List<(int group, int index, Cell cell)> Rows(ListView list)
        {
            var rows = new List<(int, int, Cell)>();
            // Indexing TemplatedItems builds a cell for each item, so this makes cells for the
            // whole list at once. A ListView on a phone realizes cells only for the rows its
            // renderer brings into view.
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    rows.Add((0, i, items[i]));
                }
                return rows;
            }
            for (int g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                for (int i = 0; i < group.Count; i++)
                {
                    rows.Add((g, i, group[i]));
                }
            }
            return rows;
        }

        static string RowText(Cell cell) => cell switch
        {
            TextCell t => string.Join(" | ", new[] { t.Text, t.Detail }.Where(s => !string.IsNullOrEmpty(s))),
            ViewCell v when v.View != null => string.Join(" | ", Walk(v.View).Select(Text).Where(s => !string.IsNullOrEmpty(s))),
            _ => "",
        };

        static List<(object item, View view)> CollectionItems(CollectionView collection)
        {
            var items = new List<(object, View)>();
            foreach (var item in collection.ItemsSource ?? Array.Empty<object>())
            {
                // A fresh view is made from the template for every item on every call and is never
                // reused. A CollectionView on a phone creates views only for items in view and
                // recycles them. Anything set on these views is lost by the next call.
                var template = collection.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, collection) : collection.ItemTemplate;
                var view = template?.CreateContent() as View;
                if (view != null)
                {
                    view.BindingContext = item;
                    view.Parent = collection;
                }
                items.Add((item, view));
            }
            return items;
        }

        IEnumerable<string> Describe(Element e, Dictionary<object, string> names)
        {
            var name = names.TryGetValue(e, out var n) ? " " + n : "";
            var off = IsEnabled(e) ? "" : " (disabled)";
            var tap = HasTap(e) ? " (tap)" : "";
            switch (e)
            {
                case Button b:
                    yield return $"button{name} \"{Text(b)}\"{off}";
                    break;
                case ImageButton ib:
                    yield return $"imagebutton{name} ({Text(ib)}){off}";
                    break;
                case Entry en:
                    yield return $"entry{name} = \"{Text(en)}\" ({en.Placeholder}){off}";
                    break;
                case Editor ed:
                    yield return $"editor{name} = \"{ed.Text}\" ({ed.Placeholder}){off}";
                    break;
                case SearchBar sb:
                    yield return $"search{name} = \"{sb.Text}\" ({sb.Placeholder}){off}";
                    break;
                case Picker p:
                    yield return $"picker{name} = \"{(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")}\" of [{string.Join(" | ", p.Items)}]{off}";
                    break;
                case DatePicker d:
                    yield return $"date{name} = {d.Date:yyyy-MM-dd}{off}";
                    break;
                case TimePicker t:
                    yield return $"time{name} = {t.Time:hh\\:mm}{off}";
                    break;
                case CheckBox c:
                    yield return $"checkbox{name} [{(c.IsChecked ? "x" : " ")}]{off}";
                    break;
                case Switch s:
                    yield return $"switch{name} {(s.IsToggled ? "on" : "off")}{off}";
                    break;
                case RadioButton r:
                    yield return $"radio{name} ({(r.IsChecked ? "x" : " ")}) \"{Text(r)}\"{off}";
                    break;
                case Label l when !string.IsNullOrEmpty(Text(l)):
                    yield return $"label{name} \"{Text(l)}\"{tap}{off}";
                    break;
                case Image i when tap != "" || name != "":
                    yield return $"image{name} ({Text(i)}){tap}{off}";
                    break;
                case ActivityIndicator { IsRunning: true }:
                    yield return "busy...";
                    break;
                case ProgressBar pb:
                    yield return $"progress{name} {pb.Progress:P0}";
                    break;
                case ListView list:
                    var rows = Rows(list);
                    yield return $"list{name} {rows.Count} rows";
                    for (int k = 0; k < rows.Count && k < 50; k++)
                    {
                        yield return $"  #{k} {RowText(rows[k].cell)}";
                    }
                    break;
                case CollectionView collection:
                    var items = CollectionItems(collection);
                    yield return $"collection{name} {items.Count} items";
                    for (int k = 0; k < items.Count && k < 50; k++)
                    {
                        yield return $"  #{k} " + (items[k].view == null ? items[k].item?.ToString() : string.Join(" | ", Walk(items[k].view).Select(Text).Where(s => !string.IsNullOrEmpty(s))));
                    }
                    break;
                case WebView web:
                    yield return $"web{name}";
                    foreach (var line in WebViewRenderer.Of(web)?.Describe() ?? new[] { "  (no page)" })
                    {
                        yield return line;
                    }
                    break;
                case RefreshView:
                    yield return $"refresh{name}{off}";
                    break;
                case View v when tap != "":
                    yield return $"{v.GetType().Name.ToLowerInvariant()}{name}{tap}{off}";
                    break;
            }
        }

        string ScreenText()
        {
            var lines = new List<string>();
            var chain = Chain();
            var popups = PopupNavigation.Instance.PopupStack;
            var names = Names(chain.Cast<Element>().Concat(popups));
            var pages = chain.Where(p => !(p is Shell)).ToList();
            if (pages.Count == 0)
            {
                return "== (no page) ==";
            }
            var leaf = pages.Last();
            lines.Add($"== {string.Join(" > ", pages.Select(p => p.GetType().Name))}{(string.IsNullOrEmpty(leaf.Title) ? "" : $" \"{leaf.Title}\"")} ==");
            foreach (var page in pages)
            {
                foreach (var item in page.ToolbarItems)
                {
                    lines.Add($"  toolbar{(names.TryGetValue(item, out var n) ? " " + n : "")} \"{Text(item)}\"");
                }
                if (page is TabbedPage tabs)
                {
                    lines.Add("  tabs: " + string.Join(" ", tabs.Children.Select(c => c == tabs.CurrentPage ? $"*{c.Title}*" : $"[{c.Title}]")));
                }
                // The view the app's tabbed pages show above their tabs (e.g. a search bar).
                if (page is Controls.STabbedPage { Header: not null } tabbed)
                {
                    lines.AddRange(Walk(tabbed.Header).SelectMany(e => Describe(e, names)).Select(l => "  " + l));
                }
            }
            if (chain.FirstOrDefault() is Shell shell && shell.CurrentItem != null && Shell.GetTabBarIsVisible(leaf) && shell.CurrentItem.Items.Count > 1)
            {
                lines.Add("  tab bar: " + string.Join(" ", shell.CurrentItem.Items.Select(s => s == shell.CurrentItem.CurrentItem ? $"*{s.Title}*" : $"[{s.Title}]")));
            }
            foreach (var element in Walk(leaf))
            {
                lines.AddRange(Describe(element, names).Select(l => "  " + l));
            }
            foreach (var popup in popups)
            {
                lines.Add($"-- popup {popup.GetType().Name} --");
                foreach (var element in Walk(popup))
                {
                    lines.AddRange(Describe(element, names).Select(l => "  " + l));
                }
            }
            foreach (var dialog in dialogs)
            {
                lines.Add(dialog switch
                {
                    AlertArguments a => $"-- alert \"{a.Title}\" {a.Message} [{a.Accept}] [{a.Cancel}] --",
                    ActionSheetArguments s => $"-- action sheet \"{s.Title}\" [{string.Join("] [", Enumerable.Prepend(s.Buttons, s.Destruction).Append(s.Cancel).Where(b => b != null))}] --",
                    PromptArguments p => $"-- prompt \"{p.Title}\" {p.Message} = \"{promptText}\" [{p.Accept}] [{p.Cancel}] --",
                    _ => "-- dialog --",
                });
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>Prints the screen now, whether or not it changed.</summary>
        public string Show() => Invoke(() =>
        {
            lastScreen = ScreenText();
            Print(lastScreen);
            return lastScreen;
        });

        // ---- touching the screen ----

        /// <summary>Something on the screen a person can touch: an element, a list row, a tab, or an element of a web page.</summary>
        sealed class Target
        {
            public object Element;
            public string Name;
            public IEnumerable<string> Texts = Array.Empty<string>();
            public ListView List;
            public int Group, Index;
            public Cell Cell;
            public WebViewRenderer Web;
            public AngleSharp.Dom.IElement WebElement;
        }

        List<Target> Targets()
        {
            var targets = new List<Target>();
            var chain = Chain();
            var popups = PopupNavigation.Instance.PopupStack;
            var names = Names(chain.Cast<Element>().Concat(popups));
            // A popup covers the page: only the top popup can be touched.
            var roots = popups.Count > 0 ? new Element[] { popups.Last() } : chain.OfType<Controls.STabbedPage>().Where(t => t.Header != null).Select(t => (Element)t.Header)
                .Concat(chain.Where(p => !(p is Shell)).TakeLast(1)).ToArray();
            if (popups.Count == 0)
            {
                foreach (var page in chain)
                {
                    targets.AddRange(page.ToolbarItems.Select(t => new Target { Element = t, Name = names.GetValueOrDefault(t), Texts = Texts(t) }));
                    if (page is TabbedPage tabs)
                    {
                        targets.AddRange(tabs.Children.Select(c => new Target { Element = c, Texts = new[] { c.Title } }));
                    }
                    if (page is Shell shell && shell.CurrentItem != null)
                    {
                        targets.AddRange(shell.CurrentItem.Items.Select(s => new Target { Element = s, Texts = new[] { s.Title } }));
                    }
                }
            }
            // The page itself is not touched by its title (its tabs are, above).
            foreach (var element in roots.SelectMany(Walk).Where(e => !(e is Page)))
            {
                var name = names.GetValueOrDefault(element);
                targets.Add(new Target { Element = element, Name = name, Texts = Texts(element) });
                if (element is ListView list)
                {
                    var rows = Rows(list);
                    for (int k = 0; k < rows.Count; k++)
                    {
                        targets.Add(new Target { List = list, Name = $"{name}#{k}", Group = rows[k].group, Index = rows[k].index, Cell = rows[k].cell, Texts = new[] { RowText(rows[k].cell) } });
                        if (rows[k].cell is ViewCell { View: not null } cell)
                        {
                            targets.AddRange(Walk(cell.View).Select(v => new Target { Element = v, Texts = Texts(v) }));
                        }
                    }
                }
                if (element is CollectionView collection)
                {
                    var items = CollectionItems(collection);
                    for (int k = 0; k < items.Count; k++)
                    {
                        targets.Add(new Target { Element = items[k].view, Name = $"{name}#{k}", Texts = items[k].view == null ? new[] { items[k].item?.ToString() } : Walk(items[k].view).Select(Text).ToArray() });
                    }
                }
            }
            return targets;
        }

        Target Find(string target, Func<Target, bool> usable, bool typing)
        {
            bool Exact(string s) => string.Equals(s?.Trim(), target, StringComparison.OrdinalIgnoreCase);
            bool Near(string s) => s != null && s.Contains(target, StringComparison.OrdinalIgnoreCase);
            var targets = Targets().Where(usable).ToList();
            var roots = PopupNavigation.Instance.PopupStack.Count > 0 ? new Element[] { PopupNavigation.Instance.PopupStack.Last() } : Chain().TakeLast(1).ToArray<Element>();
            var webs = roots.SelectMany(Walk).OfType<WebView>().Select(WebViewRenderer.Of).Where(w => w != null).ToList();
            // Names first, then whole texts, on the page and then in its web pages; then parts of texts.
            var named = targets.FirstOrDefault(t => Exact(t.Name));
            if (named != null)
            {
                return named;
            }
            foreach (var exact in new[] { true, false })
            {
                var found = targets.FirstOrDefault(t => t.Texts.Any(exact ? Exact : Near));
                if (found != null)
                {
                    return found;
                }
                foreach (var web in webs)
                {
                    if (web.Find(target, typing, exact) is AngleSharp.Dom.IElement element)
                    {
                        return new Target { Web = web, WebElement = element };
                    }
                }
            }
            // "Text#1": the second of several elements showing the same text (e.g. two fields with one placeholder).
            var hash = target.LastIndexOf('#');
            if (hash > 0 && int.TryParse(target.Substring(hash + 1), out var nth))
            {
                var same = targets.Where(t => t.Texts.Any(s => string.Equals(s?.Trim(), target.Substring(0, hash), StringComparison.OrdinalIgnoreCase))).ToList();
                if (nth < same.Count)
                {
                    return same[nth];
                }
            }
            throw new InvalidOperationException($"nothing called \"{target}\" on the screen");
        }

        /// <summary>Taps a control by x:Name or text: a button, image button, check box, switch, radio button, toolbar
        /// item, tab, list row ("List#2" for row 2), anything with a tap gesture, a button or link of a web page, a
        /// button of an open alert, or "outside" an open popup.</summary>
        public string Tap(string target) => Act(() => TapOnUi(target));

        /// <summary>Types text into an entry, editor, search bar, date or time picker, or an input of a web page, found
        /// by x:Name or text ("Text#1" for the second of several with that text); with a prompt open, into the prompt.</summary>
        public string Type(string target, string text) => Act(() => TypeOnUi(target, text));

        /// <summary>Picks an item of a picker (by its text or index) or of a web page's select.</summary>
        public string Pick(string target, string item) => Act(() => TypeOnUi(target, item));

        /// <summary>The phone's back button.</summary>
        public string Back() => Act(BackOnUi);

        /// <summary>Scrolls a list to its end: its rows appear (the app loads the next page of a paged list).</summary>
        public string Scroll(string target) => Act(() =>
        {
            var list = (ListView)Find(target, t => t.Element is ListView, false).Element;
            // Every row gets CellAppearing in one go, which raises ItemAppearing for each of them.
            // On a phone a ListView raises it only as rows scroll into view, one screenful at a
            // time.
            foreach (var row in Rows(list))
            {
                ((IListViewController)list).SendCellAppearing(row.cell);
            }
            return $"scrolled {target} to its end";
        });

        /// <summary>Pulls a list (or refresh view) down to refresh it.</summary>
        public string Refresh(string target) => Act(() =>
        {
            var element = Find(target, t => t.Element is ListView || t.Element is RefreshView, false).Element;
            if (element is ListView list)
            {
                list.BeginRefresh();
            }
            else
            {
                ((RefreshView)element).IsRefreshing = true;
            }
            return $"refreshing {target}";
        });

        /// <summary>The app goes to the background (home button, another app).</summary>
        public string Sleep() => Act(() =>
        {
            asleep = true;
            App.SendSleep();
            return "the app sleeps";
        });

        public string Resume() => Act(() =>
        {
            asleep = false;
            App.SendResume();
            return "the app resumes";
        });

        /// <summary>A push notification about a work order arrives and the user opens it (openPage is one of
        /// PushOpenPage's values); an app in the background comes back to the front.</summary>
        public string OpenPush(string openPage, string workOrderId, string title = "Work order", string body = null) => Act(() =>
        {
            Push.OpenNotification(title, body ?? workOrderId, openPage, workOrderId);
            if (asleep)
            {
                asleep = false;
                App.SendResume();
            }
            return $"opened the notification about {workOrderId}";
        });

        /// <summary>The phone's network goes on or off.</summary>
        public string Network(bool on) => Act(() =>
        {
            Connectivity.NetworkAccess = on ? NetworkAccess.Internet : NetworkAccess.None;
            return "network " + (on ? "on" : "off");
        });

        string Act(Func<string> action)
        {
            var result = Invoke(action);
            Print("> " + result);
            Settle();
            Invoke(PrintScreenIfChanged);
            return result;
        }

        string TapOnUi(string target)
        {
            if (dialogs.Count > 0)
            {
                return AnswerDialog(target);
            }
            if (target == "outside" && PopupNavigation.Instance.PopupStack.LastOrDefault() is PopupPage popup)
            {
                popup.SendBackgroundClick();
                return "tapped outside the popup";
            }
            // A disabled input lets the touch through to the gesture around it.
            var found = Find(target, t => !(t.Element is InputView { IsEnabled: true } || t.Element is Picker || t.Element is DatePicker || t.Element is TimePicker), false);
            if (found.Web != null)
            {
                found.Web.Click(found.WebElement);
                return $"tapped {target} on the web page";
            }
            if (found.List != null)
            {
                if (!IsEnabled(found.List))
                {
                    return $"{target} is disabled: nothing happens";
                }
                // A touch on a row lands on the row's own tap gesture first (the outermost one), else selects the row.
                var rowView = found.Cell is ViewCell { View: not null } viewCell
                    ? Walk(viewCell.View).Where(HasTap).OrderByDescending(e => e.Descendants().Count()).FirstOrDefault() as View
                    : null;
                if (rowView != null)
                {
                    rowView.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(rowView);
                }
                else
                {
                    ((IListViewController)found.List).NotifyRowTapped(found.Group, found.Index, found.Cell);
                }
                return $"tapped row {found.Name}";
            }
            switch (found.Element)
            {
                case InputView:
                    break;
                case VisualElement v when !IsEnabled(v):
                    return $"{target} is disabled: nothing happens";
                case Button b:
                    b.SendClicked();
                    return $"tapped button {target}";
                case ImageButton ib:
                    ib.SendClicked();
                    return $"tapped image button {target}";
                case CheckBox c:
                    c.IsChecked = !c.IsChecked;
                    return $"{target} {(c.IsChecked ? "checked" : "unchecked")}";
                case Switch s:
                    s.IsToggled = !s.IsToggled;
                    return $"{target} {(s.IsToggled ? "on" : "off")}";
                case RadioButton r:
                    r.IsChecked = true;
                    return $"chose {target}";
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    return $"tapped toolbar item {target}";
                case Page tab when tab.Parent is TabbedPage tabs:
                    tabs.CurrentPage = tab;
                    return $"tab {tab.Title}";
                case ShellSection section:
                    ((IShellItemController)section.Parent).ProposeSection(section, true);
                    return $"tab {section.Title}";
            }
            // Anything else: the tap lands on the nearest gesture (a span's own first), else on the list row around it.
            if (found.Element is Label { FormattedText: not null } label)
            {
                var span = label.FormattedText.Spans.FirstOrDefault(s => string.Equals(s.Text?.Trim(), target, StringComparison.OrdinalIgnoreCase)
                    && s.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
                if (span != null)
                {
                    span.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(label);
                    return $"tapped {target}";
                }
            }
            for (var element = found.Element as Element; element != null && !(element is Page); element = element.Parent)
            {
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer gesture)
                {
                    if (!IsEnabled(view))
                    {
                        return $"{target} is disabled: nothing happens";
                    }
                    gesture.SendTapped(view);
                    return $"tapped {target}";
                }
                if (element is Cell cell && cell.Parent is ListView list)
                {
                    var row = Rows(list).FindIndex(r => r.cell == cell);
                    var (group, index, _) = Rows(list)[row];
                    ((IListViewController)list).NotifyRowTapped(group, index, cell);
                    return $"tapped row {row} of the list";
                }
                if (element.Parent is CollectionView collection && collection.SelectionMode != SelectionMode.None)
                {
                    collection.SelectedItem = element.BindingContext;
                    return $"selected {target}";
                }
            }
            return $"{target} does not react to a tap";
        }

        string AnswerDialog(string button)
        {
            var dialog = dialogs.Last();
            bool Is(string text) => text != null && string.Equals(text.Trim(), button, StringComparison.OrdinalIgnoreCase);
            switch (dialog)
            {
                case AlertArguments a when Is(a.Accept) || Is(a.Cancel):
                    dialogs.Remove(dialog);
                    a.SetResult(Is(a.Accept));
                    break;
                case ActionSheetArguments s when s.Buttons.Append(s.Cancel).Append(s.Destruction).Any(Is):
                    dialogs.Remove(dialog);
                    s.SetResult(s.Buttons.Append(s.Cancel).Append(s.Destruction).First(Is));
                    break;
                case PromptArguments p when Is(p.Accept) || Is(p.Cancel):
                    dialogs.Remove(dialog);
                    p.SetResult(Is(p.Accept) ? promptText ?? p.InitialValue : null);
                    break;
                default:
                    throw new InvalidOperationException($"the open dialog has no button \"{button}\"");
            }
            return $"answered {button}";
        }

        string TypeOnUi(string target, string text)
        {
            if (dialogs.LastOrDefault() is PromptArguments)
            {
                promptText = text;
                return $"typed \"{text}\" into the prompt";
            }
            var found = Find(target, t => t.Element is InputView || t.Element is Picker || t.Element is DatePicker || t.Element is TimePicker, true);
            if (found.Web != null)
            {
                found.Web.Type(found.WebElement, text);
                return $"typed \"{text}\" into {target} on the web page";
            }
            var view = (VisualElement)found.Element;
            if (!IsEnabled(view))
            {
                return $"{target} is disabled: nothing happens";
            }
            ((IElementController)view).SetValueFromRenderer(IsFocusedKey, true);
            switch (view)
            {
                case Picker picker:
                    var index = picker.Items.ToList().FindIndex(i => string.Equals(i?.Trim(), text, StringComparison.OrdinalIgnoreCase));
                    picker.SelectedIndex = index >= 0 ? index : int.Parse(text);
                    break;
                case DatePicker date:
                    date.Date = DateTime.Parse(text);
                    break;
                case TimePicker time:
                    time.Time = TimeSpan.Parse(text);
                    break;
                case Entry entry:
                    // The whole text arrives in one assignment, so TextChanged fires once, and
                    // Completed follows straight away. On a phone TextChanged fires for each
                    // keystroke, and Completed fires only when the user presses the keyboard's
                    // return key.
                    entry.Text = text;
                    entry.SendCompleted();
                    break;
                case Editor editor:
                    editor.Text = text;
                    editor.SendCompleted();
                    break;
                case SearchBar search:
                    search.Text = text;
                    // The search is sent right after the text is set. On a phone
                    // SearchButtonPressed comes only when the user presses the keyboard's search
                    // key.
                    search.OnSearchButtonPressed();
                    break;
                case InputView input:
                    input.Text = text;
                    break;
            }
            ((IElementController)view).SetValueFromRenderer(IsFocusedKey, false);
            return $"{target} = \"{text}\"";
        }

        string BackOnUi()
        {
            if (dialogs.Count > 0)
            {
                var dialog = dialogs.Last();
                dialogs.Remove(dialog);
                switch (dialog)
                {
                    case AlertArguments a:
                        a.SetResult(false);
                        break;
                    case ActionSheetArguments s:
                        s.SetResult(s.Cancel);
                        break;
                    case PromptArguments p:
                        p.SetResult(null);
                        break;
                }
                return "back: the dialog is cancelled";
            }
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                if (!popups.Last().SendBackButtonPressed())
                {
                    PopupNavigation.Instance.PopAsync();
                }
                return "back (popup)";
            }
            var main = App.MainPage;
            var modals = main.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                if (!modals.Last().SendBackButtonPressed())
                {
                    main.Navigation.PopModalAsync();
                }
                return "back (modal page)";
            }
            if (main.SendBackButtonPressed())
            {
                return "back";
            }
            asleep = true;
            App.SendSleep();
            return "back: the phone leaves the app, which sleeps";
        }

        /// <summary>The phone's radio: while the network is off, every request (the app's and the web views') goes to a
        /// proxy that is not there and fails to connect, as on a phone without network.</summary>
        sealed class NoNetwork : IWebProxy
        {
            public static readonly NoNetwork Instance = new();
            static readonly Uri Nowhere = new("http://localhost:9");

            public ICredentials Credentials { get; set; }

            public Uri GetProxy(Uri destination) => Nowhere;

            public bool IsBypassed(Uri host) => Connectivity.NetworkAccess != NetworkAccess.None;
        }

        /// <summary>Counts the HttpClient requests under way in this process (the app's and the web views').</summary>
        sealed class HttpWatcher : IObserver<System.Diagnostics.DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            static HttpWatcher instance;
            static int inFlight;

            public static int InFlight => Volatile.Read(ref inFlight);

            public static void Start()
            {
                if (instance == null)
                {
                    instance = new HttpWatcher();
                    System.Diagnostics.DiagnosticListener.AllListeners.Subscribe(instance);
                }
            }

            public void OnNext(System.Diagnostics.DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
                }
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.Request")
                {
                    Interlocked.Increment(ref inFlight);
                }
                else if (e.Key == "System.Net.Http.Response")
                {
                    Interlocked.Decrement(ref inFlight);
                }
            }

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }
}
