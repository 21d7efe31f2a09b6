/*
 * Keeps a growing list of popular videos, fetched twenty at a time and tagged with their favourite
 * status. RefreshAsync restarts at page one and replaces the list, while GetNextPage appends the
 * following page. Both go through GetPage, which advances CurrentPage and updates _hasNextPage,
 * and both report start, completion or failure through the base class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using quameRia.Enderflix.Client.Azure;
using quameRia.Enderflix.Client.Model;

namespace quameRia.Enderflix.Client.Controller
{
	/// <summary>
	/// Controller to manage Popular videos
	/// </summary>
	public class PopularController : ControllerBase
	{
		public int CurrentPage { get; private set; } = 1;
		public List<Video> Videos { get; private set; } = new List<Video>();

		private bool _hasNextPage = true;

		public PopularController(MobileServiceBase service) : base(service)
		{
		}

		public async Task RefreshAsync()
		{
			RaiseCommunicationStarted("Loading videos");
			int currentPage = CurrentPage;
			CurrentPage = 1;

			try
			{
				var videos = await GetPage();

				// Cleared only after the fetch succeeds, so a failed refresh keeps the old list.
				Videos.Clear();
				Videos.AddRange(videos);

				RaiseCommunicationComplete();
			}
			catch
			{
				// The old list stays, so the page after it stays next as well.
				CurrentPage = currentPage;
				RaiseError("Oh No! Couldn't load videos");
			}
		}

		public async Task GetNextPage()
		{
			if (!_hasNextPage)
				return;

			RaiseCommunicationStarted("Loading videos");

			try
			{
				IEnumerable<Video> videos = await GetPage();

				Videos.AddRange(videos);

				RaiseCommunicationComplete();
			}
			catch
			{
				RaiseError("Oh No! Couldn't load videos");
			}
		}

		public void OnFavoriteChanged(Video video)
		{
			if (video.IsFavorite)
			{
				Service.FavoritesService.AddVideoToFavorites(video);
			}
			else
			{
				Service.FavoritesService.RemoveVideoFromFavorites(video);
			}
		}

		private async Task<IEnumerable<Video>> GetPage()
		{
			IEnumerable<Video> videos = await Service.VideoService.RetrievePopularVideosAsync(CurrentPage, 20);

			foreach (Video video in videos)
			{
				video.IsFavorite = Service.FavoritesService.IsFavorite(video);
			}

			// An empty page blocks GetNextPage until a refresh returns videos again.
			_hasNextPage = videos.Count() > 0;

			// Advanced after every fetch, so it always names the page to load next.
			CurrentPage++;

			return videos;
		}
	}
}
