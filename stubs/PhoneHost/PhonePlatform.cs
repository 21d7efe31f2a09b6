/*
 * Phone platform stand-in, not a real platform: it renders nothing. It runs the UI's main-thread
 * loop with its SynchronizationContext, serves Device.PlatformServices and the system resources, sets
 * the phone idiom, starts App and, as renderers do, makes the pages it shows (the main page, a selected tab, a
 * pushed or modal page) appear and enables them.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using quameRia.Enderflix.Client.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

[assembly: Dependency(typeof(PhoneHost.AdMobInterstitial))]

namespace PhoneHost
{
    public class PhonePlatform : SynchronizationContext, IPlatformServices
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _mainThread;

        public PhonePlatform()
        {
            _mainThread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in _queue.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true };
            _mainThread.Start();
        }

        public App App { get; private set; }

        /// <summary>Sets up the platform, then creates App on the main thread and starts it.</summary>
        public static async Task<PhonePlatform> StartAsync(Action<App> starting = null)
        {
            var platform = new PhonePlatform();
            Device.PlatformServices = platform;
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            await platform.Run(() =>
            {
                var app = new App();
                Application.Current = platform.App = app;
                app.ModalPushed += (sender, e) => platform.Show(e.Modal);
                app.ModalPopped += (sender, e) => e.Modal.SendDisappearing();
                foreach (var navigation in app.MainPage.Descendants().OfType<NavigationPage>())
                {
                    navigation.Pushed += (sender, e) => platform.Show(e.Page);
                    navigation.Popped += (sender, e) => e.Page.SendDisappearing();
                }
                if (app.MainPage is TabbedPage tabs)
                {
                    var shownTab = tabs.CurrentPage;
                    tabs.CurrentPageChanged += (sender, e) =>
                    {
                        shownTab.SendDisappearing();
                        platform.Show(shownTab = tabs.CurrentPage);
                    };
                }
                starting?.Invoke(app);
                app.SendStart();
                platform.Show(app.MainPage);
                return Task.CompletedTask;
            });
            return platform;
        }

        /// <summary>What a renderer does for a page it shows: enables it and its inner pages, and sends appearing.</summary>
        public void Show(Page page)
        {
            foreach (var element in new[] { page }.Concat(page.Descendants()).OfType<VisualElement>())
                element.IsPlatformEnabled = true;
            page.SendAppearing();
        }

        /// <summary>Runs work on the main thread, as the UI's own code runs.</summary>
        public Task Run(Func<Task> work)
        {
            var done = new TaskCompletionSource<bool>();
            Post(async state =>
            {
                try
                {
                    await work();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            return done.Task;
        }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public bool IsInvokeRequired => Thread.CurrentThread != _mainThread;

        public void BeginInvokeOnMainThread(Action action) => _queue.Add(action);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public Ticker CreateTicker() => throw new NotSupportedException();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => throw new NotSupportedException();

        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();

        public void QuitApplication() => _queue.CompleteAdding();

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Ad service stand-in: shows nothing, only notes the last ad unit requested.</summary>
    public class AdMobInterstitial : IAdMobInterstitial
    {
        public static string LastAdUnit { get; private set; }

        public void Show(string adUnit) => LastAdUnit = adUnit;
    }
}
