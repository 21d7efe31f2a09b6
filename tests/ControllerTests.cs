/*
 * Exercises the controllers against their own backend server per test: xUnit makes a new instance
 * for each test, and InitializeAsync gives it a fresh server on a free port and a service with
 * empty storage. Most tests run their body through _mainThread.Run, so every await resumes on the
 * PhonePlatform loop as UI code would on a phone. ChannelsListed and
 * RefreshStartedOffTheMainLoopLetsTheNextOneRun run on the test thread instead. Expected lists are
 * computed by Backends from data.json.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using PhoneHost;
using quameRia.Enderflix.Client.Azure;
using quameRia.Enderflix.Client.Controller;
using quameRia.Enderflix.Client.Model;
using Xunit;
using static Backends;

/// <summary>The controllers and services against a backend stand-in, run on a main-thread loop as on a phone.</summary>
public class ControllerTests : IAsyncLifetime
{
    /// <summary>
    /// Only the loop is used: this constructor starts the loop thread as a background thread but
    /// does not make the platform Device.PlatformServices; StartAsync does that.
    /// </summary>
    private readonly PhonePlatform _mainThread = new PhonePlatform();
    private WebApplication _backend;
    private MobileServiceBase _service;

    public async Task InitializeAsync()
    {
        _backend = await Backends.StartAsync();
        _service = Backends.NewService(_backend);
    }

    /// <summary>
    /// Tests that stop and restart the server assign the new one to _backend, so this disposes
    /// whichever is running.
    /// </summary>
    public async Task DisposeAsync() => await _backend.DisposeAsync();

    [Fact]
    public Task VideosNewestFirstWithFavouritesMarked() => _mainThread.Run(async () =>
    {
        var controller = new VideosController(_service);
        // Index 3 is the fourth newest video, inside the first 40 that a refresh is expected to
        // list.
        var favourite = Backends.NewestFirst(v => true)[3];
        // Marked before any refresh; the listed copy is expected to come back with IsFavorite set.
        controller.OnFavoriteChanged(new Video { Id = favourite, IsFavorite = true });

        await controller.RefreshAsync();

        Assert.Equal(Backends.NewestFirst(v => true).Take(40), Ids(controller.Videos));
        Assert.Equal(new[] { favourite }, Ids(controller.Videos.Where(v => v.IsFavorite)));
    });

    [Fact]
    public Task ChannelAndSearchNarrowTheList() => _mainThread.Run(async () =>
    {
        var controller = new VideosController(_service) { SelectedChannel = "c2" };
        await controller.RefreshAsync();
        Assert.Equal(Backends.NewestFirst(v => (string)v["ChannelId"] == "c2"), Ids(controller.Videos));

        controller.SelectedChannel = string.Empty;
        // Upper case on purpose: the server matches titles ignoring case, so "CASTLE" finds the
        // titles containing "Castle".
        controller.SearchTerms = "CASTLE";
        await controller.RefreshAsync();
        Assert.Equal(Backends.NewestFirst(v => ((string)v["Title"]).Contains("Castle")), Ids(controller.Videos));
    });

    [Fact]
    public Task NextPageAppendsAndAnEmptyPageStops() => _mainThread.Run(async () =>
    {
        var controller = new VideosController(_service);
        var fetches = 0;
        // Counts each fetch the controller announces.
        controller.CommunicationStarted += (sender, e) => fetches++;
        await controller.RefreshAsync();
        await controller.GetNextPage();
        // After the refresh and one next page the whole feed is listed.
        Assert.Equal(Backends.NewestFirst(v => true), Ids(controller.Videos));

        await controller.GetNextPage();
        await controller.GetNextPage();
        // The test expects 3 fetches: the refresh, the first next page, and the next page that
        // came back empty; the last call starts none.
        Assert.Equal(3, fetches);
        Assert.Equal(Backends.Videos.Length, controller.Videos.Count);
    });

    [Fact]
    public async Task RefreshStartedOffTheMainLoopLetsTheNextOneRun()
    {
        var controller = new VideosController(_service);
        Task first = null;
        // RefreshAsync is called on a plain thread that has no SynchronizationContext, then
        // awaited here.
        var caller = new Thread(() => first = controller.RefreshAsync());
        caller.Start();
        caller.Join();
        await first;

        // WaitAsync turns a hang left by the first refresh into a TimeoutException after 10
        // seconds instead of a stuck test.
        await controller.RefreshAsync().WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(40, controller.Videos.Count);
    }

    [Fact]
    public async Task ChannelsListed()
    {
        var controller = new ChannelsController(_service);
        await controller.RefreshAsync();
        // Expected in the order of the feed's Channels array in data.json.
        Assert.Equal(new[] { "Redstone Lab", "Survival Diaries", "Castle Crafters" }, controller.Channels.Select(c => c.Name));
    }

    [Fact]
    public Task PopularPagesMostViewedAndKeepsListAndPageOnFailure() => _mainThread.Run(async () =>
    {
        // The server's Popular order: Views descending.
        var mostViewed = Backends.Videos.OrderByDescending(v => (long)v["Views"]).Select(v => (string)v["Id"]).ToList();
        var controller = new PopularController(_service);
        // Index 1 is the second most viewed, so the mark is checked at index 1 of the first page.
        controller.OnFavoriteChanged(new Video { Id = mostViewed[1], IsFavorite = true });
        string error = null;
        controller.Error += (sender, e) => error = e;

        await controller.RefreshAsync();
        // Popular's first load is expected to hold 20, unlike the Videos list's 40.
        Assert.Equal(mostViewed.Take(20), Ids(controller.Videos));
        Assert.True(controller.Videos[1].IsFavorite);
        await controller.GetNextPage();
        Assert.Equal(mostViewed.Take(40), Ids(controller.Videos));

        // Loaded before the outage, to check later that its next page still works once the server
        // is back.
        var videos = new VideosController(_service);
        await videos.RefreshAsync();

        // Kept so the restarted server listens on the address the service already uses.
        var url = _backend.Urls.First();
        await _backend.DisposeAsync();
        await controller.RefreshAsync();
        await videos.RefreshAsync();
        // Only this controller's Error is subscribed, so error holds Popular's message; its list
        // keeps the 40 it had.
        Assert.Equal("Oh No! Couldn't load videos", error);
        Assert.Equal(mostViewed.Take(40), Ids(controller.Videos));

        // Assigned to _backend so DisposeAsync stops this one.
        _backend = await Backends.StartAsync(url);
        await controller.GetNextPage();
        await videos.GetNextPage();
        // After the failed refresh the next page follows on from 40 to 60, so the list and its
        // page count were kept.
        Assert.Equal(mostViewed.Take(60), Ids(controller.Videos));
        Assert.Equal(Backends.NewestFirst(v => true), Ids(videos.Videos));
    });

    [Fact]
    public Task ReportRemovesVideoEverywhereAndChangesHash() => _mainThread.Run(async () =>
    {
        var controller = new VideosController(_service);
        // The newest video, also put in favourites and recents, so the report is checked against
        // both.
        var video = new Video { Id = Backends.NewestFirst(v => true)[0], IsFavorite = true };
        controller.OnFavoriteChanged(video);
        new VideoPlayerController(_service).AddVideoToRecents(video);
        // Nothing reported yet, so the feed's hash still equals the one the server took at start.
        Assert.True(await controller.HashCheck());

        await controller.ReportVideo(video, "Swearing");

        Assert.Empty(_service.FavoritesService.Favorites);
        Assert.Empty(_service.RecentsService.Recents);
        // The report changed the server's listed set, so its Hash answer is false.
        Assert.False(await controller.HashCheck());
        // A new service with empty storage still misses the video, since the server keeps reported
        // ids for its whole life.
        var popular = new PopularController(Backends.NewService(_backend));
        await popular.RefreshAsync();
        await popular.GetNextPage();
        await popular.GetNextPage();
        Assert.DoesNotContain(video.Id, Ids(popular.Videos));
        await controller.RefreshAsync();
        Assert.DoesNotContain(video.Id, Ids(controller.Videos));
    });

    [Fact]
    public Task UnknownFeedRetriesThenRaisesError() => _mainThread.Run(async () =>
    {
        // Not a key in data.json, so WithFeed answers every feed call with 404.
        var service = Backends.NewService(_backend, "nosuchfeed");
        var videos = new VideosController(service);
        var channels = new ChannelsController(service);
        var attempts = 0;
        var errors = new List<string>();
        videos.CommunicationStarted += (sender, e) => attempts++;
        videos.Error += (sender, e) => errors.Add(e);
        channels.Error += (sender, e) => errors.Add(e);

        await videos.RefreshAsync();
        await channels.RefreshAsync();

        // One refresh is expected to start 4 fetches before raising a single Error.
        Assert.Equal(4, attempts);
        Assert.Equal(new[] { "Oh No! Couldn't load videos", "Oops. Couldn't load the channels" }, errors);
        // The Hash call gets 404 too, and HashCheck is expected to give false rather than throw.
        Assert.False(await videos.HashCheck());
    });
}
