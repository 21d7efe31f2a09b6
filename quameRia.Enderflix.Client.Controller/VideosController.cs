/*
 * Loads videos for the selected channel and search terms page by page into Videos, marking
 * favorites from the favorites service. RefreshAsync restarts from page 1 and replaces the list,
 * while GetNextPage appends the following page until an empty page comes back. Both retry a failed
 * load by calling themselves with a higher count, and they raise the ControllerBase events around
 * each attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using quameRia.Enderflix.Client.Azure;
using quameRia.Enderflix.Client.Model;

namespace quameRia.Enderflix.Client.Controller
{
    public class VideosController : ControllerBase
    {
        private const int MAX_RETRIES = 3;
        /// <summary>
        /// Static, so only one refresh runs at a time across all VideosController instances;
        /// GetNextPage does not take this lock.
        /// </summary>
        private static SemaphoreSlim _lock = new SemaphoreSlim(1, 1);

        public VideosController(MobileServiceBase service)
            : base(service)
        {
        }

        public int CurrentPage { get; private set; } = 1;

        public List<Video> Videos { get; private set; } = new List<Video>();

        private bool _hasNextPage = true;

        public string SelectedChannel { get; set; } = string.Empty;

        public VideoListMode ListMode { get; set; }

        public string SearchTerms { get; set; }

        public bool ShouldShowInterstitialAds { get; set; }

        /// <summary>
        /// Any exception from the hash check is reported as false.
        /// </summary>
        public async Task<bool> HashCheck()
        {
            try
            {
                return await this.Service.HashService.Check();
            }
            catch
            {
                return false;
            }
        }

        public async Task RefreshAsync(int retryCount = 0)
        {
            // Retries run inside the first call, which holds the lock for them.
            if (retryCount == 0) await _lock.WaitAsync();
            // Saved so that a failed attempt puts the page counter back before retrying.
            var currentPage = this.CurrentPage;
            try
            {
                this.RaiseCommunicationStarted("Loading videos");
                this.CurrentPage = 1;
                var videos = await this.GetPage();
                // Clearing only after GetPage succeeds keeps the old list if the load fails.
                this.Videos.Clear();
                this.Videos.AddRange(videos);
                this.RaiseCommunicationComplete();
            }
            catch (Exception)
            {
                this.CurrentPage = currentPage;
                var newRetryCount = retryCount + 1;
                // Counts 0 through 3 retry, so up to four attempts run, and the error is raised
                // once, after the last of them.
                if (retryCount < MAX_RETRIES)
                {
                    await this.RefreshAsync(newRetryCount);
                }
                else
                {
                    this.RaiseError("Oh No! Couldn't load videos");
                }
            }

            if (retryCount == 0) _lock.Release();
        }

        public async Task GetNextPage(int retryCount = 0)
        {
            try
            {
                // After an empty page has been returned, calls return silently with no events
                // until a successful GetPage sets the flag again.
                if (!this._hasNextPage) return;

                this.RaiseCommunicationStarted("Loading videos");
                var videos = await this.GetPage();
                this.Videos.AddRange(videos);
                this.RaiseCommunicationComplete();
            }
            catch (Exception)
            {
                // A failure in GetPage happens before CurrentPage advances, so the retry requests
                // the same page.
                var newRetryCount = retryCount + 1;
                if (retryCount < MAX_RETRIES)
                {
                    await this.GetNextPage(newRetryCount);
                    return;
                }

                this.RaiseError("Oh No! Couldn't load videos");
            }
        }

        public void OnFavoriteChanged(Video video)
        {
            if (video.IsFavorite)
            {
                this.Service.FavoritesService.AddVideoToFavorites(video);
            }
            else
            {
                this.Service.FavoritesService.RemoveVideoFromFavorites(video);
            }
        }

        public async Task ReportVideo(Video video, string reason)
        {
            await this.Service.VideoService.ReportVideo(video, reason);
        }

        private async Task<IEnumerable<Video>> GetPage()
        {
            var videos = await this.Service.VideoService.RetrieveVideosAsync(this.SelectedChannel, this.SearchTerms, this.CurrentPage, 40);

            foreach (var video in videos)
            {
                video.IsFavorite = this.Service.FavoritesService.IsFavorite(video);
            }

            // An empty result marks the end. For example, after a refresh CurrentPage is 2; if
            // pages 2 and 3 load and page 4 is empty, CurrentPage becomes 5 and GetNextPage stops
            // fetching.
            this._hasNextPage = videos.Count() > 0;
            this.CurrentPage++;
            return videos;
        }
    }
}
