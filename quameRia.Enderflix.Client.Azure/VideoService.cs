/*
 * Fetches video lists from the mobile service's custom APIs and handles reporting videos. Ids of
 * reported videos are kept locally in storage and used to hide those videos from channel and
 * search results, while popular results are returned unfiltered. Reporting also removes the video
 * from favorites and recents through the sibling services on the shared hub.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using quameRia.Enderflix.Client.Azure.Interfaces;
using quameRia.Enderflix.Client.Model;

namespace quameRia.Enderflix.Client.Azure
{
    public class VideoService: ServiceBase
    {
        private const int PAGESIZE = 20;
        private const string REPORTED_STORAGE_KEY = "Reported";
        private IStoragePersistence _storagePersistence;

        public VideoService(MobileServiceBase service, string feedType, IStoragePersistence storagePersistence):
            base(service, feedType)
        {
            ReportedVideos = new List<string>();

            _storagePersistence = storagePersistence;

            LoadReportedVideos();
        }
        
        public List<string> ReportedVideos { get; private set; }

        public async Task<IEnumerable<Video>> RetrieveVideosAsync(string channelId, string search, int page = 1, int pageSize = PAGESIZE)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("feedtype", FeedType);

            // Channel and search filters are sent only when non-empty, while feed type, page and
            // size are always sent.
            if (!String.IsNullOrEmpty(channelId))
            {
                parameters.Add("channelid", channelId);
            }

            if (!String.IsNullOrEmpty(search))
            {
                parameters.Add("search", search);
            }

            parameters.Add("page", page.ToString());
            parameters.Add("size", pageSize.ToString());

            var result = await Service.Client.InvokeApiAsync<IEnumerable<Video>>("Videos", HttpMethod.Get, parameters);
            // Where is deferred, so reported Ids are checked only when the caller enumerates the
            // result. A page can also hold fewer than pageSize videos once reported ones are
            // removed.
            var videos = result.Where(x => !ReportedVideos.Contains(x.Id));

            return videos;
        }

        public async Task<IEnumerable<Video>> RetrievePopularVideosAsync(int page = 1, int pageSize = PAGESIZE)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("feedtype", FeedType);
            parameters.Add("page", page.ToString());
            parameters.Add("size", pageSize.ToString());

            var result = await Service.Client.InvokeApiAsync<IEnumerable<Video>>("Popular", HttpMethod.Get, parameters);

            return result;
        }

        public async Task ReportVideo(Video video, string reason)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("id", video.Id);
            parameters.Add("reason", reason);
            // The server call comes first, so if it throws, nothing is changed locally.
            await Service.Client.InvokeApiAsync("ReportVideo", HttpMethod.Post, parameters);

            AddReportedVideo(video.Id);
            // These services are reached through the hub at call time, because the hub creates
            // them after this service.
            Service.FavoritesService.RemoveVideoFromFavorites(video);
            Service.RecentsService.RemoveVideoFromRecents(video);
        }

        private void AddReportedVideo(string videoId)
        {
            // Duplicate Ids are ignored and cause no save.
            if (!ReportedVideos.Contains(videoId))
            {
                ReportedVideos.Add(videoId);
                SaveReportedVideos();
            }
        }

        private void LoadReportedVideos()
        {
            // Replaces the list set in the constructor with the list read from storage.
            ReportedVideos = _storagePersistence.Load<List<string>>(REPORTED_STORAGE_KEY);
        }

        private void SaveReportedVideos()
        {
            _storagePersistence.Save<List<string>>(ReportedVideos, REPORTED_STORAGE_KEY);
        }

        public void RefreshReportedVideos()
        {
            LoadReportedVideos();
        }
    }
}
