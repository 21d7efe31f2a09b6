/*
 * Exposes the recents service's video list and forwards favorite toggling and video reports to the
 * favorites and video services.
 */
namespace quameRia.Enderflix.Client.Controller
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using quameRia.Enderflix.Client.Azure;
    using quameRia.Enderflix.Client.Model;

    public class RecentsController : ControllerBase
    {
        public RecentsController(MobileServiceBase service)
            : base(service)
        {
        }

        /// <summary>
        /// Reads the service's list on each access; videos are added to it through
        /// RecentsService.AddVideoToRecents, which VideoPlayerController calls.
        /// </summary>
        public List<Video> Recents => this.Service.RecentsService.Recents;

        public void Refresh()
        {
            this.Service.RecentsService.Refresh();
        }

        /// <summary>
        /// Uses the same rule as the favorites list: IsFavorite must already hold the new state.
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
