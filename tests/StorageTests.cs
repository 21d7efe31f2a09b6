/*
 * Checks that the client's storage-backed controllers keep their state on disk. Each test uses its
 * own temporary folder, and NewService builds a service over that folder. Creating a second
 * service over the same folder shows what survived a save.
 */
using System;
using System.IO;
using System.Linq;
using quameRia.Enderflix.Client.Azure;
using quameRia.Enderflix.Client.Controller;
using quameRia.Enderflix.Client.Forms;
using quameRia.Enderflix.Client.Model;
using Xunit;

public class StorageTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so no two tests share a folder.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    private MobileServiceBase NewService() => new MobileServiceBase("minecraft", new FileStoragePersistence(_folder));

    [Fact]
    public void ParentalSettingsDefaultUpdateAndSave()
    {
        var controller = new ParentalControlsController(NewService());
        Assert.False(controller.Settings.TimeLockOutEnabled);
        Assert.Equal(7, controller.Settings.LockOutTimes.Count);
        // By default all seven days run from 20:00 to 07:00.
        Assert.All(controller.Settings.LockOutTimes, t => Assert.Equal((TimeSpan.FromHours(20), TimeSpan.FromHours(7)), (t.StartTime, t.EndTime)));

        controller.UpdateLockOutTimes(ParentalSettings.Day.Tuesdays, TimeSpan.FromHours(18), TimeSpan.FromHours(19));
        controller.Settings.TimeLockOutEnabled = true;
        // The settings must be saved before a new service can reload them.
        controller.SaveSettings();

        var reloaded = new ParentalControlsController(NewService()).Settings;
        Assert.True(reloaded.TimeLockOutEnabled);
        Assert.Equal(TimeSpan.FromHours(18), reloaded.GetTimeLockOutsForDay(ParentalSettings.Day.Tuesdays).StartTime);
        // Monday still has its default end time, so only Tuesday changed.
        Assert.Equal(TimeSpan.FromHours(7), reloaded.GetTimeLockOutsForDay(ParentalSettings.Day.Mondays).EndTime);
    }

    [Fact]
    public void TimeLockFollowsTodaysAndYesterdaysWindows()
    {
        var service = NewService();
        var parental = new ParentalControlsController(service);
        var player = new VideoPlayerController(service);
        var now = DateTime.Now.TimeOfDay;
        // Adding 24 hours before taking the remainder of a day keeps negative offsets in range. At
        // 00:30, an offset of -1 gives 23:30.
        Func<double, TimeSpan> fromNow = hours => TimeSpan.FromTicks((now + TimeSpan.FromHours(hours + 24)).Ticks % TimeSpan.TicksPerDay);
        void SetAll(double from, double to)
        {
            foreach (ParentalSettings.Day day in Enum.GetValues(typeof(ParentalSettings.Day)))
                parental.UpdateLockOutTimes(day, fromNow(from), fromNow(to));
        }
        parental.Settings.TimeLockOutEnabled = true;

        // A window from one hour ago to one hour ahead covers the current time, so playback is
        // blocked.
        SetAll(-1, 1);
        parental.SaveSettings();
        Assert.False(player.CanPlayVideo());

        // A window that starts an hour from now leaves the current time free.
        SetAll(1, 2);
        parental.SaveSettings();
        Assert.True(player.CanPlayVideo());

        // Yesterday's window runs past midnight to the end of today.
        var yesterday = (ParentalSettings.Day)(((int)DateTime.Now.DayOfWeek + 5) % 7);
        // The end is one second before the start. The other days still hold the
        // one-to-two-hours-ahead window, so only this wrap can block now.
        parental.UpdateLockOutTimes(yesterday, new TimeSpan(23, 59, 59), new TimeSpan(23, 59, 58));
        parental.SaveSettings();
        Assert.False(player.CanPlayVideo());

        // Turning the lock off allows playback even though the wrapping window is still set.
        parental.Settings.TimeLockOutEnabled = false;
        parental.SaveSettings();
        Assert.True(player.CanPlayVideo());
    }

    [Fact]
    public void RecentsNewestFirstAtMostTwentyReplayMovesToTop()
    {
        var service = NewService();
        var player = new VideoPlayerController(service);
        // This adds v1 through v21, which is one more than the limit, with v1 the oldest.
        for (var i = 1; i <= 21; i++)
            player.AddVideoToRecents(new Video { Id = "v" + i });
        player.AddVideoToRecents(new Video { Id = "v5" });

        var recents = new RecentsController(NewService());
        recents.Refresh();
        // v5 moves to the front instead of appearing twice. The list is read through a fresh
        // service, so the order came from storage.
        Assert.Equal(new[] { "v5", "v21", "v20" }, recents.Recents.Take(3).Select(v => v.Id));
        Assert.Equal(20, recents.Recents.Count);
        Assert.DoesNotContain(recents.Recents, v => v.Id == "v1");
    }

    [Fact]
    public void FavouritesSurviveANewService()
    {
        // A favourite saved through VideosController must show up in FavoritesController.
        new VideosController(NewService()).OnFavoriteChanged(new Video { Id = "a", Title = "A", IsFavorite = true });

        var favorites = new FavoritesController(NewService());
        Assert.Equal("A", Assert.Single(favorites.Favorites).Title);

        // Matching is by Id alone, since this copy has no title, and clearing IsFavorite removes
        // the entry from storage.
        favorites.OnFavoriteChanged(new Video { Id = "a", IsFavorite = false });
        Assert.Empty(new FavoritesController(NewService()).Favorites);
    }
}
