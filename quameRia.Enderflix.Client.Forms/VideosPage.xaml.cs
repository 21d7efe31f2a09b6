/*
 * Lists videos from a VideosController, optionally narrowed to one channel and a search term. It
 * supports pull-to-refresh, loads the next page when the last item scrolls into view, and lets the
 * user toggle favorites, report videos, and open a modal VideoPlayerPage. The page is its own
 * binding context. Channel must be set before the page appears, because OnAppearing passes its Id
 * to the controller and reloads. The search handlers set SearchTerms and reload, and each
 * CommunicationComplete copies the controller's full Videos list into Videos.
 */
namespace quameRia.Enderflix.Client.Forms
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using quameRia.Enderflix.Client.Azure;
    using quameRia.Enderflix.Client.Controller;
    using quameRia.Enderflix.Client.Model;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class VideosPage : VideoContentPageBase
    {
        private bool _shouldShowActivityIndicator;

        private string _searchText;

        private VideosController _controller;

        public VideosPage()
        {
            this.InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            this.BindingContext = this;

            // The command receives the bound video as its parameter. It flips IsFavorite on that
            // object first, so the image converter updates, and then passes the video to the
            // controller's OnFavoriteChanged.
            this.OnClickCommand = new Command<Video>(
                (video) =>
                {
                    video.IsFavorite = !video.IsFavorite;
                    this._controller.OnFavoriteChanged(video);
                });

            this.OnRefreshCommand = new Command(() =>
                {
                    // The refresh task is not awaited, so the command returns while the request is
                    // still running.
                    this._controller.RefreshAsync(0).ConfigureAwait(false);
                });

            this.OnReportCommand = new Command<Video>(async (video) =>
            {
                // DisplayActionSheet returns the text of the button tapped: "Cancel" ends here,
                // and either reason is passed to ReportVideo as the action.
                string action = await this.DisplayActionSheet(
                                    "Why do you wish to report this video?",
                                    "Cancel",
                                    null,
                                    new[] { "Swearing", "Adult Themes" });

                if (action != "Cancel")
                {
                    // The continuation uses the synchronization context captured when the command
                    // runs, so the alert and the removal happen on that context. The video leaves
                    // Videos only when the report task neither faulted nor was cancelled.
                    await this._controller.ReportVideo(video, action).ContinueWith((task) =>
                    {
                        if (task.IsFaulted || task.IsCanceled)
                        {
                            this.DisplayAlert("Uh oh!", "Couldn't report this video", "OK");
                            return;
                        }
                        this.Videos.Remove(video);
                    }, TaskScheduler.FromCurrentSynchronizationContext());

                }
            });

            this._controller = new VideosController(MobileService.DefaultInstance);

            // Must exist before ItemsSource is assigned to it below.
            this.Videos = new RangeEnabledObservableCollection<Video>();          

            this.VideoListView.IsPullToRefreshEnabled = true;
            this.VideoListView.RefreshCommand = this.OnRefreshCommand;
            this.VideoListView.ItemsSource = this.Videos;

            this.VideoListView.ItemSelected += (sender, e) =>
                {
                    Video video = this.VideoListView.SelectedItem as Video;
                    if (video == null) return;

                    var page = new VideoPlayerPage();

                    page.Video = video;

                    this.Navigation.PushModalAsync(page);
                };

            // This drives infinite scrolling. When the row showing the controller's last video
            // appears, which is compared by reference, the next page is requested. The new results
            // arrive through CommunicationComplete, which rebuilds Videos.
            this.VideoListView.ItemAppearing += async (sender, e) =>
                {
                    Video video = e.Item as Video;
                    if (video == this._controller.Videos.Last())
                    {
                        await this._controller.GetNextPage(0);
                    }
                };

            this._controller.CommunicationStarted += (sender, e) =>
                {
                    this.ShouldShowActivityIndicator = true;
                };
            
            this._controller.CommunicationComplete += (sender, e) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.ShouldShowActivityIndicator = false;
                        this.VideoListView.EndRefresh();
                    });
                    // Replaces the displayed list with the controller's Videos, raising a single
                    // Reset through InsertRange.
                    this.Videos.Clear();
                    this.Videos.InsertRange(this._controller.Videos);
                };

            this._controller.Error += async (sender, e) =>
                {
                    this.VideoListView.EndRefresh();
                    this.ShouldShowActivityIndicator = false;

                    // The error text e is the message. Choosing "Retry" makes DisplayAlert return
                    // true, and the refresh runs again.
                    var retry = await this.DisplayAlert("Uh oh!", e, "Retry", "Cancel");

                    if (retry)
                    {
                        await this._controller.RefreshAsync(0);
                    }
                };
        }

        public RangeEnabledObservableCollection<Video> Videos { get; set; }

        public ICommand OnClickCommand { get; set; }

        public ICommand OnRefreshCommand { get; set; }

        public ICommand OnReportCommand { get; set; }

        public bool ShouldShowActivityIndicator
        {
            get
            {
                return this._shouldShowActivityIndicator;
            }

            set
            {
                this._shouldShowActivityIndicator = value;
                this.OnPropertyChanged("ShouldShowActivityIndicator");
            }
        }

        public string SearchText
        {
            get
            {
                return this._searchText;
            }

            set
            {
                // Notifies only on a real change, so setting the same text does not raise
                // PropertyChanged again.
                if (this._searchText != value)
                {
                    this._searchText = value;
                    this.OnPropertyChanged("SearchText");
                }
            }
        }

        public Channel Channel { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // With a Channel, its Id narrows the controller's query and its name is shown. Without
            // one, the selected channel is an empty string and the label is hidden.
            if (this.Channel != null)
            {
                this._controller.SelectedChannel = this.Channel.Id;
                this.ChannelLabel.Text = this.Channel.Name;
                this.ChannelLabel.IsVisible = true;
            }
            else
            {
                this._controller.SelectedChannel = string.Empty;
                this.ChannelLabel.IsVisible = false;
            }

            // Reloads on every appearance, including the return from the modal player, without
            // awaiting the task.
            this._controller.RefreshAsync(0).ConfigureAwait(false);
        }

        public void OnSearchButtonPressed(object sender, EventArgs e)
        {
            // Clears the shown results at once, so stale videos are not visible while the new
            // search runs.
            this.Videos.Clear();
            this._controller.SearchTerms = this.SearchText;
            this._controller.RefreshAsync(0).ConfigureAwait(false);
        }

        public void OnSearchTextChanged(object sender, EventArgs e)
        {
            // Only an emptied search box triggers anything here. It resets SearchTerms from
            // SearchText and reloads, while typing text does not search until the button is
            // pressed.
            if (string.IsNullOrEmpty(this.search.Text))
            {
                this.Videos.Clear();
                this._controller.SearchTerms = this.SearchText;
                this._controller.RefreshAsync(0).ConfigureAwait(false);
            }
        }
    }
}
