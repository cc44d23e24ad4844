// Stands in for Xamarin.Forms' platform code on the phone (Forms.Init, the UI thread and the renderers' bookkeeping):
// a headless Forms platform that lets a net10.0 process run the Application without renderers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace QuadaFen.Host
{
    /// <summary>
    /// The "UI thread": a SynchronizationContext whose FIFO queue Run() pumps on the calling thread.
    /// </summary>
    public sealed class UiLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback cb, object st, bool quiet)> _queue = new();
        int _threadId = -1;
        long _lastActivity = Environment.TickCount64;
        volatile bool _running;

        /// <summary>Exceptions thrown by posted work, e.g. by async-void event handlers.</summary>
        public List<Exception> Unhandled { get; } = new();

        public event Action<Exception> Error;

        /// <summary>Runs each time the queue runs dry, as a renderer looks at the tree once the UI thread is free.</summary>
        public Action Idle { get; set; }

        public bool IsUiThread => Environment.CurrentManagedThreadId == _threadId;

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state) => Add(d, state, false);

        /// <summary>Posts work that does not count as activity for IsQuiet (the host looking at the screen).</summary>
        public void PostQuiet(Action action) => Add(_ => action(), null, true);

        void Add(SendOrPostCallback d, object state, bool quiet)
        {
            try
            {
                _queue.Add((d, state, quiet));
                if (!quiet)
                {
                    Interlocked.Exchange(ref _lastActivity, Environment.TickCount64);
                }
            }
            catch (InvalidOperationException)
            {
                // the loop already finished
            }
        }

        /// <summary>When work was last posted or finished (Environment.TickCount64).</summary>
        public long LastActivity => Interlocked.Read(ref _lastActivity);

        /// <summary>True when nothing is queued or running and nothing was posted for quietMs.</summary>
        public bool IsQuiet(int quietMs) =>
            _queue.Count == 0 && !_running && Environment.TickCount64 - Interlocked.Read(ref _lastActivity) >= quietMs;

        public void Run(Func<Task> body)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            _threadId = Environment.CurrentManagedThreadId;
            try
            {
                Task task = body();
                task.ContinueWith(_ => _queue.CompleteAdding(), TaskScheduler.Default);
                foreach (var (cb, st, quiet) in _queue.GetConsumingEnumerable())
                {
                    Execute(cb, st, quiet);
                    if (_queue.Count == 0 && Idle != null)
                    {
                        Execute(_ => Idle(), null, true);
                    }
                }
                task.GetAwaiter().GetResult();
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        void Execute(SendOrPostCallback cb, object st, bool quiet)
        {
            _running = true;
            try
            {
                cb(st);
            }
            catch (Exception ex)
            {
                Unhandled.Add(ex);
                Error?.Invoke(ex);
            }
            finally
            {
                if (!quiet)
                {
                    Interlocked.Exchange(ref _lastActivity, Environment.TickCount64);
                }
                _running = false;
            }
        }
    }

    /// <summary>Drives animations at ~60 Hz on the UI loop.</summary>
    sealed class HeadlessTicker : Ticker
    {
        readonly UiLoop _loop;
        Timer _timer;

        public HeadlessTicker(UiLoop loop) => _loop = loop;

        protected override void EnableTimer() => _timer = new Timer(_ => _loop.Post(__ => SendSignals(), null), null, 16, 16);

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    public sealed class HeadlessPlatformServices : IPlatformServices
    {
        readonly UiLoop _loop;

        public HeadlessPlatformServices(UiLoop loop) => _loop = loop;

        /// <summary>OnPlatform and the app's platform checks key off this: the host plays an Android phone.</summary>
        public string RuntimePlatform { get; set; } = Device.Android;

        public OSAppTheme RequestedTheme { get; set; } = OSAppTheme.Light;

        /// <summary>Device.OpenUri: the phone hands the address to its browser.</summary>
        public event Action<Uri> UriOpened;

        public int QuitCount { get; private set; }

        public Func<Uri, CancellationToken, Task<Stream>> StreamProvider { get; set; } = (u, ct) => Task.FromResult<Stream>(new MemoryStream());

        public bool IsInvokeRequired => !_loop.IsUiThread;

        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);

        public Ticker CreateTicker() => new HeadlessTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public string GetMD5Hash(string input) => GetHash(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Header => 14,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken ct) => StreamProvider(uri, ct);

        /// <summary>UriImageSource's static constructor uses it.</summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new DataFolderStore();

        public void OpenUriAction(Uri uri) => UriOpened?.Invoke(uri);

        public void QuitApplication() => QuitCount++;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Post(__ =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }, null), null, interval, interval);
        }
    }

    /// <summary>The app's isolated storage, kept in the phone's data folder.</summary>
    sealed class DataFolderStore : IIsolatedStorageFile
    {
        readonly string _root = Directory.CreateDirectory(Path.Combine(Xamarin.Essentials.Platform.DataDirectory, "IsolatedStorage")).FullName;

        string P(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(P(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(P(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(P(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(P(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(P(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(P(path), mode, access, share));
    }

    /// <summary>Application's constructor needs one.</summary>
    public sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties / SavePropertiesAsync need one.</summary>
    public sealed class InMemoryDeserializer : IDeserializer
    {
        public IDictionary<string, object> Saved { get; private set; } = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(Saved));

        public Task SerializePropertiesAsync(IDictionary<string, object> p)
        {
            Saved = new Dictionary<string, object>(p);
            return Task.CompletedTask;
        }
    }

    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    public static class HeadlessForms
    {
        static readonly object Subscriber = new();

        public static HeadlessPlatformServices Services { get; private set; }

        /// <summary>A page asked for an alert, action sheet or prompt (AlertArguments, ActionSheetArguments,
        /// PromptArguments); it stays open until someone calls its SetResult.</summary>
        public static event Action<object> DialogShown;

        /// <summary>Replaces Forms.Init. Call before creating the Application (again for every new UiLoop).</summary>
        public static HeadlessPlatformServices Init(UiLoop loop)
        {
            Device.PlatformServices = Services = new HeadlessPlatformServices(loop);
            Ticker.SetDefault(null);   // Ticker.Default caches the first ticker, which is bound to the old loop
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
            DependencyService.RegisterSingleton<IDeserializer>(new InMemoryDeserializer());
            // A phone started again is a new process: the pages of an earlier app in this one hear no more messages.
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            MessagingCenter.Unsubscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (_, a) => DialogShown?.Invoke(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (_, a) => DialogShown?.Invoke(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (_, a) => DialogShown?.Invoke(a));
            return Services;
        }

        /// <summary>Plays the renderer's part: marks pages IsPlatformEnabled (else DisplayAlert/ActionSheet/Prompt are
        /// queued forever) and creates the current ShellContent's page (else Shell.CurrentPage is null, Navigated never fires).</summary>
        public static void Attach(Application app)
        {
            app.DescendantAdded += (_, e) =>
            {
                if (e.Element is Page p)
                {
                    p.IsPlatformEnabled = true;
                }
            };
            app.ModalPushing += (_, e) => EnablePages(e.Modal);
            app.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    OnMainPage(app.MainPage);
                }
            };
            OnMainPage(app.MainPage);
        }

        static void OnMainPage(Page page)
        {
            if (page == null)
            {
                return;
            }
            EnablePages(page);
            if (page is Shell shell)
            {
                shell.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == nameof(Shell.CurrentState))
                    {
                        Realize(shell);
                    }
                };
                Realize(shell);
            }
        }

        /// <summary>Pages already in the tree when it gets attached.</summary>
        public static void EnablePages(Element element)
        {
            if (element is Page page)
            {
                page.IsPlatformEnabled = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                EnablePages(child);
            }
        }

        static void Realize(Shell shell)
        {
            if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
            {
                content.GetOrCreateContent().IsPlatformEnabled = true;
            }
        }
    }
}
