/*
 * Lists recently watched videos with the same favorite, report and play actions as the favorites
 * page. Toggling a favorite here only updates the video and the controller, and the row stays. A
 * successful report removes the row. The page refreshes the controller and reloads Recents both in
 * OnAppearing and when its tab appears. Each reload clears the bound collection and refills it in
 * one range insert.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using quameRia.Enderflix.Client.Azure;
using quameRia.Enderflix.Client.Controller;
using quameRia.Enderflix.Client.Model;
using Xamarin.Forms;

namespace quameRia.Enderflix.Client.Forms
{
    public partial class RecentsPage : VideoContentPageBase, ITabbedPage
    {
        private RecentsController _controller;
        private bool _shouldShowActivityIndicator;

        public RecentsPage()
        {

            this.InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            this.BindingContext = this;

            this._controller = new RecentsController(MobileService.DefaultInstance);
            this.Videos = new RangeEnabledObservableCollection<Video>();
            // The row is kept after toggling, because a recent video stays recent whether or not
            // it is a favorite.
            this.OnClickCommand = new Command<Video>(video =>{ video.IsFavorite = !video.IsFavorite;this._controller.OnFavoriteChanged(video); });

            this.OnReportCommand = new Command<Video>(async video =>
            {
                var reason = await this.DisplayActionSheet("Why do you wish to report this video?", "Cancel", null,
                    "Swearing",
                    "Adult Themes");
                if (reason != "Cancel")
                {
                    // The continuation runs on the captured UI context; a failed or cancelled
                    // report shows an alert and keeps the row, and success removes it.
                    await this._controller.ReportVideo(video, reason).ContinueWith(arg =>
                    {
                        if (arg.IsFaulted || arg.IsCanceled)
                        {
                            this.DisplayAlert("Uh oh!", "Couldn't report this video", "OK");
                            return;
                        }
                        this.Videos.Remove(video);
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            });

            this.VideoListView.ItemSelected += (sender, e) =>
            {
                Video video = VideoListView.SelectedItem as Video;
                // A cleared selection gives a null SelectedItem, so nothing is opened.
                if (video == null) return;
                VideoPlayerPage videoPlayerPage = new VideoPlayerPage();
                videoPlayerPage.Video = video;
                this.Navigation.PushModalAsync(videoPlayerPage);
            };
        }

        public ICommand OnReportCommand { get; set; }
        public ICommand OnClickCommand { get; set; }

        public RangeEnabledObservableCollection<Video> Videos { get; set; }

        public bool ShouldShowActivityIndicator
        {
            get { return this._shouldShowActivityIndicator; }
            set
            {
                this._shouldShowActivityIndicator = value;
                this.OnPropertyChanged(nameof(this.ShouldShowActivityIndicator));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Unlike the favorites page, this one refreshes on every appearance, so returning from
            // the modal player shows the video just watched.
            this._controller.Refresh();
            this.Videos.Clear();
            this.Videos.InsertRange(this._controller.Recents);
            this.VideoListView.ItemsSource = this.Videos;
        }

        public void TabAppearing()
        {
            // Same reload as OnAppearing, for when the tab is switched to without the page itself
            // reappearing.
            this._controller.Refresh();
            this.Videos.Clear();
            this.Videos.InsertRange(this._controller.Recents);
            this.VideoListView.ItemsSource = this.Videos;
        }
    }
}
