/*
 * Gives the player two service calls: one records a watched video in recents, and one reports
 * whether playback is allowed, which is false while the parental time lockout is active.
 */
namespace quameRia.Enderflix.Client.Controller
{
    using Azure;
    using Model;

    public class VideoPlayerController : ControllerBase
    {
        public VideoPlayerController(MobileServiceBase service)
            : base(service)
        {
        }

        public void AddVideoToRecents(Video video)
        {
            this.Service.RecentsService.AddVideoToRecents(video);
        }

        public bool CanPlayVideo()
        {
            return !this.Service.ParentalControlsService.IsTimeOutLockActive();
        }
    }
}
