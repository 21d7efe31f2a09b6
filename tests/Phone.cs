/*
 * Starts the app once for every test that touches it. The first read of Platform creates a fresh
 * temporary data folder, starts the backend, passes its address through an environment variable,
 * and routes alerts and action sheets into a queue before the platform starts. The remaining
 * helpers run work on the app's main thread through the platform's Run, poll conditions, hand
 * prompts to tests and switch or read tabs. StopBackend returns a closure that restarts the
 * backend.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using PhoneHost;
using quameRia.Enderflix.Client.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

/// <summary>
/// The app started on the phone host stand-in against one backend stand-in, shared by the page tests;
/// alerts and action sheets wait in a queue for a test to answer them, as a user would.
/// </summary>
public static class Phone
{
    private static readonly ConcurrentQueue<object> Prompts = new ConcurrentQueue<object>();
    /// <summary>
    /// Lazy makes StartAsync run only once, so every caller of Platform awaits the same startup
    /// task.
    /// </summary>
    private static readonly Lazy<Task<PhonePlatform>> Started = new Lazy<Task<PhonePlatform>>(StartAsync);

    public static WebApplication Backend { get; set; }

    public static Task<PhonePlatform> Platform => Started.Value;

    private static async Task<PhonePlatform> StartAsync()
    {
        // A new GUID folder under the temp path gives each test run an empty data folder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        Backend = await Backends.StartAsync();
        // Both environment variables are set before PhonePlatform.StartAsync at the end of this
        // method.
        Environment.SetEnvironmentVariable("ENDERFLIX_SERVICE_URL", Backend.Urls.First());
        // The queue object itself is the subscriber token, and each signal's arguments are queued
        // as they arrive.
        MessagingCenter.Subscribe<Page, AlertArguments>(Prompts, Page.AlertSignalName, (page, alert) => Prompts.Enqueue(alert));
        MessagingCenter.Subscribe<Page, ActionSheetArguments>(Prompts, Page.ActionSheetSignalName, (page, sheet) => Prompts.Enqueue(sheet));
        return await PhonePlatform.StartAsync();
    }

    /// <summary>Stops the backend; the restart it returns brings it back on its address, told of the app's reports again.</summary>
    public static async Task<Func<Task>> StopBackend()
    {
        // The address is read before stopping so the restart can reuse it.
        var url = Backend.Urls.First();
        await Backend.StopAsync();
        return async () =>
        {
            Backend = await Backends.StartAsync(url);
            using var client = new HttpClient();
            // Each video the client has reported is posted again, and EnsureSuccessStatusCode
            // throws if the backend rejects one.
            foreach (var id in MobileService.DefaultInstance.VideoService.ReportedVideos)
                (await client.PostAsync($"{url}/api/ReportVideo?id={id}&reason=Swearing", null)).EnsureSuccessStatusCode();
        };
    }

    public static async Task<T> OnMain<T>(Func<T> work)
    {
        // The result is captured by the closure and returned only after Run has completed.
        var result = default(T);
        await (await Platform).Run(() =>
        {
            result = work();
            return Task.CompletedTask;
        });
        return result;
    }

    public static Task OnMain(Action work) => OnMain(() => { work(); return true; });

    public static async Task Until(Func<bool> condition)
    {
        // This makes 500 checks with 20 ms pauses, roughly ten seconds in total, before throwing.
        for (var i = 0; i < 500; i++)
        {
            if (await OnMain(condition))
                return;
            await Task.Delay(20);
        }
        throw new TimeoutException();
    }

    public static async Task<T> NextPrompt<T>() where T : class
    {
        object prompt = null;
        // The dequeue runs inside the condition, so the first queued prompt is taken as soon as
        // one exists. A prompt of another type makes the cast throw.
        await Until(() => Prompts.TryDequeue(out prompt));
        return (T)prompt;
    }

    public static async Task SelectTab(int index)
    {
        var tabs = (MainPage)(await Platform).App.MainPage;
        await OnMain(() => tabs.CurrentPage = tabs.Children[index]);
    }

    public static async Task<TPage> Tab<TPage>(int index) where TPage : Page
    {
        var app = (await Platform).App;
        // This assumes each tab is a NavigationPage and returns the page currently on top of it.
        return await OnMain(() => (TPage)((NavigationPage)((MainPage)app.MainPage).Children[index]).CurrentPage);
    }
}
