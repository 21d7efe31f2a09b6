/*
 * Exposes the favorites held by the favorites service and forwards refreshing, favorite toggling
 * and video reports to the matching services.
 */
namespace quameRia.Enderflix.Client.Controller
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using quameRia.Enderflix.Client.Azure;
    using quameRia.Enderflix.Client.Model;

    public class FavoritesController : ControllerBase
    {
        public FavoritesController(MobileServiceBase service)
            : base(service)
        {
        }

        /// <summary>
        /// Reads the service's list on each access, so it shows whatever the last Refresh, add or
        /// remove left there.
        /// </summary>
        public List<Video> Favorites => this.Service.FavoritesService.Favorites;

        public void Refresh()
        {
            this.Service.FavoritesService.Refresh();
        }

        /// <summary>
        /// Expects IsFavorite to already hold the new state: true adds the video and false removes
        /// it.
        /// </summary>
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
    }
}
