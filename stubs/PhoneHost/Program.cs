/*
 * The start of the phone host stand-in: runs App against the backend that ENDERFLIX_SERVICE_URL
 * names, prints the tab titles and the titles the Videos tab lists once it has loaded, then sends
 * the app to sleep and ends.
 * When loading fails it prints the alert's text and ends non-zero.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PhoneHost;
using quameRia.Enderflix.Client.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

var ended = new TaskCompletionSource<int>();
MessagingCenter.Subscribe<Page, AlertArguments>(ended, Page.AlertSignalName, (page, alert) =>
{
    Console.WriteLine(alert.Title + " " + alert.Message);
    ended.TrySetResult(1);
});

var platform = await PhonePlatform.StartAsync(app =>
{
    var tabs = (MainPage)app.MainPage;
    var videosPage = (VideosPage)((NavigationPage)tabs.Children[0]).CurrentPage;
    videosPage.PropertyChanged += (sender, e) =>
    {
        if (e.PropertyName == nameof(VideosPage.ShouldShowActivityIndicator) && !videosPage.ShouldShowActivityIndicator)
        {
            // Posted behind the page's own work, so a failure's alert comes first.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (ended.Task.IsCompleted)
                    return;
                Console.WriteLine("Tabs: " + string.Join(", ", tabs.Children.Select(tab => tab.Title)));
                foreach (var video in videosPage.Videos)
                    Console.WriteLine(video.Title);
                ended.SetResult(0);
            });
        }
    };
});
var exitCode = await ended.Task;

// The app leaves the screen as the start ends.
await platform.Run(() =>
{
    platform.App.SendSleep();
    return Task.CompletedTask;
});
return exitCode;
