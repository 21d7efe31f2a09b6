/*
 * Plays one video in the page's web view. Assigning Video records it in recents through the
 * controller, and OnAppearing points the web view at an embed URL built from the video's Id. The
 * page listens for app sleep only while visible and closes itself when it comes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using quameRia.Enderflix.Client.Model;
using quameRia.Enderflix.Client.Controller;
using System.Runtime.CompilerServices;

namespace quameRia.Enderflix.Client.Forms
{
	[XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class VideoPlayerPage : ContentPage
	{
		private VideoPlayerController Controller;
		private Video _video;

		public VideoPlayerPage()
		{
			InitializeComponent();

			Controller = new VideoPlayerController(MobileService.DefaultInstance);

			NavigationPage.SetHasNavigationBar(this, false);

            // Request an interstitial when we're about to show
			DependencyService.Get<IAdMobInterstitial>().Show("ca-app-pub-0000000000000000/0000000000");
		}

		public Video Video
		{
			get
			{
				return _video;
			}
            set
            {
                _video = value;
                // Every assignment calls the controller again, so reassigning the same video
                // repeats the call.
                Controller.AddVideoToRecents(_video);
            }
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Paired with the removal in OnDisappearing, so each visit subscribes only once.
			App.SharedInstance.Sleep += OnSleep;

			try 
			{
                // Load the specified video
				webView.Source = String.Format("https://www.youtube-nocookie.com/embed/{0}?rel=0&showinfo=0", Video.Id);
            
			}
			catch 
			{
				// Also reached when Video was never set, since reading Video.Id then throws.
				RaiseError();
			}
		}

		private async void OnSleep(object sender, EventArgs e)
		{
            // Navigate back
            await Navigation.PopModalAsync();
		}

		protected override void OnDisappearing()
		{
			App.SharedInstance.Sleep -= OnSleep;

			base.OnDisappearing();
		}

		private void RaiseError()
		{
			Device.BeginInvokeOnMainThread(async () => 
			{
                await DisplayAlert("Uh oh!", "Couldn't load your video", "OK");
                // The page closes only after the alert is dismissed.
                await Navigation.PopModalAsync();
            });
		}
	}
}
