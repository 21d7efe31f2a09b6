/*
 * Drives the app's pages on the PhonePlatform as a user would: tapping hearts, pulling to refresh,
 * making the last row appear, searching, picking rows, choosing Report and answering alerts and
 * sheets, then checks the lists and services. UI objects are touched through OnMain, and
 * asynchronous loads are awaited with Until on a condition. Several tests select the Videos tab
 * again or restart the backend before ending, leaving things as the next test expects. Because the
 * server keeps reports for its life, expected lists leave out every video reported so far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PhoneHost;
using quameRia.Enderflix.Client.Forms;
using quameRia.Enderflix.Client.Model;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Backends;
using static Phone;

/// <summary>What each screen does, through the app's pages on the phone host stand-in.</summary>
public class PageTests
{
    /// <summary>
    /// Looks the list up by its x:Name: VideoListView on the video pages, ChannelsListView on the
    /// channels page.
    /// </summary>
    private static ListView List(Page page, string name = "VideoListView") => page.FindByName<ListView>(name);

    /// <summary>
    /// Reported ids come from the app's own service, since a report in an earlier test removes the
    /// video from the server for all later ones.
    /// </summary>
    private static string[] Listed(Func<JToken, bool> where = null) =>
        Backends.NewestFirst(v => (where == null || where(v)) && !MobileService.DefaultInstance.VideoService.ReportedVideos.Contains((string)v["Id"]));

    /// <summary>The row a renderer makes for a video, built from the list's own template.</summary>
    private static ViewCell Row(ListView list, Video video) => (ViewCell)list.TemplatedItems[((IList)list.ItemsSource).IndexOf(video)];

    private static Task TapHeart(ListView list, Video video) => OnMain(() =>
    {
        // Single fails the test if the row holds other than one Image; the heart's first gesture
        // recognizer gets the tap a touch would give.
        var heart = Row(list, video).View.Descendants().OfType<Image>().Single();
        ((TapGestureRecognizer)heart.GestureRecognizers[0]).SendTapped(heart);
    });

    private static async Task PullToRefresh(ListView list)
    {
        await OnMain(() =>
        {
            // IsRefreshing is set first, as a pull does, then the refresh event is raised.
            list.IsRefreshing = true;
            list.SendRefreshing();
        });
        // IsRefreshing going false again marks the page's refresh as finished.
        await Until(() => !list.IsRefreshing);
    }

    private static async Task<VideosPage> Loaded(VideosPage page)
    {
        // Both conditions: videos listed and the indicator off, so the first load has fully ended.
        await Until(() => page.Videos.Count > 0 && !page.ShouldShowActivityIndicator);
        return page;
    }

    private static async Task<VideosPage> LoadedVideosTab() => await Loaded(await Tab<VideosPage>(0));

    private static async Task<VideosPage> ShownVideosPage()
    {
        var platform = await Platform;
        // A VideosPage outside the tabs, so paging it leaves the tab's list alone; built on the
        // main loop like other UI objects.
        var page = await OnMain(() => new VideosPage());
        // Show enables the page and its children and sends appearing, as a renderer would, which
        // starts its load.
        await OnMain(() => platform.Show(page));
        return await Loaded(page);
    }

    /// <summary>The values the activity indicator takes from now on.</summary>
    private static List<bool> IndicatorValues(VideosPage page)
    {
        var values = new List<bool>();
        // Records each change of ShouldShowActivityIndicator; a refresh expected to give [true,
        // false] turns the indicator on once and off once.
        page.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(page.ShouldShowActivityIndicator)) values.Add(page.ShouldShowActivityIndicator); };
        return values;
    }

    private static async Task<ActionSheetArguments> Report(ListView list, Video video, string reason)
    {
        // Activates the row's Report context action as its menu would.
        await OnMain(() => ((IMenuItemController)Row(list, video).ContextActions.Single(a => a.Text == "Report")).Activate());
        var sheet = await NextPrompt<ActionSheetArguments>();
        // Answers the sheet with this text as if that choice were tapped.
        sheet.SetResult(reason);
        return sheet;
    }

    /// <summary>Whether the collection or the page has since been changed off the main thread.</summary>
    private static Func<bool> ChangedOffMain(INotifyCollectionChanged collection, Page page)
    {
        var offMain = false;
        // Device.IsInvokeRequired compares the current thread with the PhonePlatform loop's
        // thread; |= keeps the flag true once any change comes from another thread.
        collection.CollectionChanged += (sender, e) => offMain |= Device.IsInvokeRequired;
        page.PropertyChanged += (sender, e) => offMain |= Device.IsInvokeRequired;
        return () => offMain;
    }

    [Fact]
    public async Task StartShowsFourTabsAndVideosTabLoadsAndRefreshes()
    {
        var app = (await Platform).App;
        // Read on the main loop, since the pages belong to it.
        Assert.Equal(new[] { "Videos", "Channels", "Favorites", "Recents" }, await OnMain(() => ((MainPage)app.MainPage).Children.Select(c => c.Title).ToArray()));
        var page = await LoadedVideosTab();
        // Attached after the first load, so only the pull's own changes are recorded.
        var indicator = IndicatorValues(page);

        await PullToRefresh(List(page));

        Assert.Equal(new[] { true, false }, indicator);
        Assert.Equal(Listed().Take(40), Ids(page.Videos));
    }

    [Fact]
    public async Task LastRowAppearingFetchesNextPageUntilAnEmptyPage()
    {
        var page = await ShownVideosPage();
        var list = List(page);
        var fetches = 0;
        // Counts property changes raised while the indicator is on, as a count of fetches started.
        page.PropertyChanged += (sender, e) => { if (page.ShouldShowActivityIndicator) fetches++; };

        // Three times: the first brings the rest of the feed, the second gets an empty page, the
        // third is expected to start no fetch, so fetches ends at 2.
        for (var i = 0; i < 3; i++)
        {
            // A list raises cell appearing for its last row when scrolled to the end.
            await OnMain(() => list.SendCellAppearing(Row(list, page.Videos.Last())));
            await Until(() => !page.ShouldShowActivityIndicator);
        }

        Assert.Equal(Listed(), Ids(page.Videos));
        Assert.Equal(2, fetches);
    }

    [Fact]
    public async Task SearchListsMatchesAndClearingListsAll()
    {
        var page = await ShownVideosPage();
        // "Castle" here is matched with case, while the search is "castle", so this relies on the
        // server ignoring case.
        var castles = Listed(v => ((string)v["Title"]).Contains("Castle"));

        await OnMain(() => page.FindByName<SearchBar>("search").Text = "castle");
        // Text set first, then the button pressed, as typing then submitting would.
        await OnMain(() => page.FindByName<SearchBar>("search").OnSearchButtonPressed());
        // The count separates the searched list from the old one, since the indicator is already
        // off before the search starts.
        await Until(() => page.Videos.Count == castles.Length && !page.ShouldShowActivityIndicator);
        Assert.Equal(castles, Ids(page.Videos));

        await OnMain(() => page.FindByName<SearchBar>("search").Text = "");
        // Clearing the text, with no button press, is expected to list the first 40 again.
        await Until(() => page.Videos.Count == 40);
    }

    [Fact]
    public async Task ChannelsRefreshFailureAlertsAndPickOpensChannelVideos()
    {
        var page = await Tab<ChannelsPage>(1);
        // Attached before the tab is selected, so the first load is watched too.
        var offMain = ChangedOffMain(page.Channels, page);
        // Selecting tab 1 makes the platform show the page, which is expected to load the three
        // channels.
        await SelectTab(1);
        await Until(() => page.Channels.Count == 3);
        await PullToRefresh(List(page, "ChannelsListView"));

        // The returned function restarts the server; it is awaited before the test ends so later
        // tests find it running.
        var restartBackend = await StopBackend();
        // Raised directly, without waiting, so the test can go straight to the failure alert.
        await OnMain(() => List(page, "ChannelsListView").SendRefreshing());
        var alert = await NextPrompt<AlertArguments>();
        Assert.Equal("Oops. Couldn't load the channels", alert.Message);
        await restartBackend();
        alert.SetResult(false);
        // No change to the channel list or page came off the main thread, the failure included.
        Assert.False(offMain());

        // The second channel, which the checks below expect to be Survival Diaries with id c2.
        await OnMain(() => List(page, "ChannelsListView").SelectedItem = page.Channels[1]);
        VideosPage pushed = null;
        // Waits for a VideosPage pushed on the tab's navigation stack and for its first videos.
        await Until(() => (pushed = page.Navigation.NavigationStack.LastOrDefault() as VideosPage) != null && pushed.Videos.Count > 0);

        Assert.Equal("Survival Diaries", pushed.FindByName<Label>("ChannelLabel").Text);
        Assert.True(pushed.FindByName<Label>("ChannelLabel").IsVisible);
        Assert.Equal(Listed(v => (string)v["ChannelId"] == "c2"), Ids(pushed.Videos));
    }

    [Fact]
    public async Task HeartTogglesFavouriteAndFavoritesTabListsIt()
    {
        var videos = await LoadedVideosTab();
        var video = videos.Videos[5];
        // Taken before the tap to check its Source afterwards.
        var heart = await OnMain(() => Row(List(videos), video).View.Descendants().OfType<Image>().Single());

        await TapHeart(List(videos), video);
        Assert.True(video.IsFavorite);
        Assert.Equal("ic_favorite_selected.png", ((FileImageSource)heart.Source).File);

        var favorites = await Tab<FavoritesPage>(2);
        await SelectTab(2);
        // Found by Id rather than by the Videos tab's object.
        var row = await OnMain(() => favorites.Videos.Single(v => v.Id == video.Id));
        await TapHeart(List(favorites), row);

        // Unfavouriting from Favorites removes the row and the stored favourite.
        Assert.DoesNotContain(favorites.Videos, v => v.Id == video.Id);
        Assert.DoesNotContain(MobileService.DefaultInstance.FavoritesService.Favorites, v => v.Id == video.Id);
        // Back to the Videos tab for the tests that follow.
        await SelectTab(0);
    }

    [Fact]
    public async Task PlayingOpensPlayerAddsToRecentsAndSleepClosesIt()
    {
        var app = (await Platform).App;
        var videos = await LoadedVideosTab();
        var video = videos.Videos[7];

        // Selecting a row is expected to open the player as the only modal page.
        await OnMain(() => List(videos).SelectedItem = video);
        var player = await OnMain(() => (VideoPlayerPage)app.MainPage.Navigation.ModalStack.Single());
        // The ad service here only records the unit the app asked for.
        Assert.Equal("ca-app-pub-0000000000000000/0000000000", AdMobInterstitial.LastAdUnit);
        // The player's embed address carries the video's Id.
        Assert.Equal($"https://www.youtube-nocookie.com/embed/{video.Id}?rel=0&showinfo=0", ((UrlWebViewSource)player.FindByName<WebView>("webView").Source).Url);

        await OnMain(() => app.SendSleep());
        // Sleep is expected to close the player.
        await Until(() => app.MainPage.Navigation.ModalStack.Count == 0);
        // Clears the selection so a later pick of the same row counts as a change.
        await OnMain(() => List(videos).SelectedItem = null);
        Assert.Empty(app.MainPage.Navigation.ModalStack);

        var recents = await Tab<RecentsPage>(3);
        await SelectTab(3);
        // The played video is expected first in recents.
        Assert.Equal(video.Id, recents.Videos[0].Id);
        await SelectTab(0);

        // A player opened with no video is expected to alert and then close itself.
        await OnMain(() => app.MainPage.Navigation.PushModalAsync(new VideoPlayerPage()));
        var alert = await NextPrompt<AlertArguments>();
        Assert.Equal("Couldn't load your video", alert.Message);
        alert.SetResult(false);
        await Until(() => app.MainPage.Navigation.ModalStack.Count == 0);
    }

    [Fact]
    public async Task ReportAsksReasonCancelKeepsVideoFailureAlertsAndReasonRemovesIt()
    {
        var videos = await LoadedVideosTab();
        var video = videos.Videos[2];
        // Added to recents and favourites directly, so reports from both tabs can be checked.
        await OnMain(() => MobileService.DefaultInstance.RecentsService.AddVideoToRecents(video));

        var favourite = videos.Videos[3];
        await OnMain(() => MobileService.DefaultInstance.FavoritesService.AddVideoToFavorites(favourite));

        // Cancel leaves the video listed; the sheet offers the two reasons.
        var sheet = await Report(List(videos), video, "Cancel");
        Assert.Equal(new[] { "Swearing", "Adult Themes" }, sheet.Buttons);
        Assert.Contains(video, videos.Videos);

        var restartBackend = await StopBackend();
        // With the server stopped the report fails, an alert follows, and the video stays listed.
        await Report(List(videos), video, "Swearing");
        var alert = await NextPrompt<AlertArguments>();
        Assert.Equal(("Uh oh!", "Couldn't report this video"), (alert.Title, alert.Message));
        alert.SetResult(false);
        Assert.Contains(video, videos.Videos);
        await restartBackend();

        var recents = await Tab<RecentsPage>(3);
        await SelectTab(3);
        // Attached after the tab is shown, so only the report's removal is watched.
        var offMain = ChangedOffMain(recents.Videos, recents);
        var row = await OnMain(() => recents.Videos.Single(v => v.Id == video.Id));
        await Report(List(recents), row, "Adult Themes");
        // The row goes asynchronously after the report.
        await Until(() => !recents.Videos.Contains(row));
        Assert.DoesNotContain(MobileService.DefaultInstance.RecentsService.Recents, v => v.Id == video.Id);
        Assert.False(offMain());

        var favorites = await Tab<FavoritesPage>(2);
        await SelectTab(2);
        offMain = ChangedOffMain(favorites.Videos, favorites);
        row = await OnMain(() => favorites.Videos.Single(v => v.Id == favourite.Id));
        // The favourite is reported from Favorites, with a different reason.
        await Report(List(favorites), row, "Swearing");
        await Until(() => !favorites.Videos.Contains(row));
        Assert.False(offMain());

        await SelectTab(0);
        await PullToRefresh(List(videos));
        // After a pull the Videos tab lists neither, since the server now leaves out both ids.
        Assert.DoesNotContain(video.Id, Ids(videos.Videos));
        Assert.DoesNotContain(favourite.Id, Ids(videos.Videos));
    }

    [Fact]
    public async Task LoadFailureAlertsAndRetryLoadsAgain()
    {
        var videos = await LoadedVideosTab();
        var restartBackend = await StopBackend();
        await OnMain(() => List(videos).SendRefreshing());

        var alert = await NextPrompt<AlertArguments>();
        // The failure alert offers Retry and Cancel.
        Assert.Equal(("Uh oh!", "Oh No! Couldn't load videos", "Retry", "Cancel"), (alert.Title, alert.Message, alert.Accept, alert.Cancel));
        await restartBackend();
        var indicator = IndicatorValues(videos);
        // Server back and recorder attached before Retry is answered, so the retry's load is
        // recorded.
        alert.SetResult(true);

        // Waits for two changes rather than the indicator off, since it is already off before the
        // retry starts.
        await Until(() => indicator.Count == 2);
        Assert.Equal(new[] { true, false }, indicator);
    }

    [Fact]
    public async Task LayoutFollowsSizeAndIdiomAndDatesRead()
    {
        var page = await OnMain(() => new VideosPage());
        // Two empty templates told apart only by reference, so Assert.Same shows which one is
        // picked.
        var selector = new VideoTemplateSelector { PhonePortraitTemplate = new DataTemplate(), TabletAndLandscapeTemplate = new DataTemplate() };
        var row = new ViewCell { BindingContext = page };

        await OnMain(() => page.Layout(new Rectangle(0, 0, 400, 800)));
        // 400 by 800 is taller than wide: portrait, rows 350 high.
        Assert.Equal((Orientation.Portrait, 350), (page.Orientation, page.RowHeight));
        Assert.Same(selector.PhonePortraitTemplate, selector.SelectTemplate(null, row));
        await OnMain(() => page.Layout(new Rectangle(0, 0, 800, 400)));
        // 800 by 400 is wider than tall: landscape, rows 140 high.
        Assert.Equal((Orientation.Landscape, 140), (page.Orientation, page.RowHeight));
        Assert.Same(selector.TabletAndLandscapeTemplate, selector.SelectTemplate(null, row));
        try
        {
            Device.SetIdiom(TargetIdiom.Tablet);
            await OnMain(() => page.Layout(new Rectangle(0, 0, 600, 900)));
            // On a tablet even a portrait 600 by 900 gets rows 140 high and the tablet template.
            Assert.Equal((Orientation.Portrait, 140), (page.Orientation, page.RowHeight));
            Assert.Same(selector.TabletAndLandscapeTemplate, selector.SelectTemplate(null, row));
        }
        finally
        {
            // Restores the phone idiom for the other tests even when an assertion fails.
            Device.SetIdiom(TargetIdiom.Phone);
        }

        // Invariant culture fixes the month names and AM/PM text the strings are compared with.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var now = DateTimeOffset.Now;
        Assert.Equal("Today at " + now.ToString("h:mm tt"), new Video { PublishedDate = now }.Date);
        Assert.StartsWith("Yesterday at ", new Video { PublishedDate = now.AddDays(-1) }.Date);
        // Dates before yesterday read as day, full month name, year, then 12-hour time with AM or
        // PM.
        Assert.Equal("5 January 2026 3:30 PM", new Video { PublishedDate = new DateTimeOffset(new DateTime(2026, 1, 5, 15, 30, 0)) }.Date);
    }
}
