/*
 * Shows a pull-to-refresh list of channels fetched through a ChannelsController, and opens a
 * VideosPage for the channel the user taps. The page is its own binding context, so the XAML binds
 * to Channels and ShouldShowActivityIndicator. Refreshes start on a background task. The
 * controller's events are handled on the main thread: on completion the list is replaced with the
 * controller's Channels, and on error the user is offered a retry.
 */
namespace quameRia.Enderflix.Client.Forms
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using quameRia.Enderflix.Client.Azure;
    using quameRia.Enderflix.Client.Controller;
    using quameRia.Enderflix.Client.Model;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class ChannelsPage : ContentPage
    {
        private ChannelsController _controller;

        private bool _shouldShowActivityIndicator;

        public ChannelsPage()
        {
            this.InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Created before BindingContext and ItemsSource are set, so the bindings never see a
            // null collection.
            this.Channels = new RangeEnabledObservableCollection<Channel>();

            this.BindingContext = this;

            this._controller = new ChannelsController(MobileService.DefaultInstance);

            // Task.Run starts the refresh off the UI thread, so the pull gesture is not blocked
            // while the request runs.
            this.OnRefreshCommand = new Command(() =>
                {
                    Task.Run(async () =>
                    {
                        await this._controller.RefreshAsync(0);
                    });
                });

            this.ChannelsListView.IsPullToRefreshEnabled = true;
            this.ChannelsListView.RefreshCommand = this.OnRefreshCommand;
            this.ChannelsListView.ItemsSource = this.Channels;
            this.ChannelsListView.ItemSelected += (sender, e) =>
                {
                    // SelectedItem is read back from the list view; the null check skips events
                    // where the selection was cleared.
                    Channel channel = this.ChannelsListView.SelectedItem as Channel;
                    if (channel != null)
                    {
                        var page = new VideosPage();

                        page.Channel = channel;

                        this.Navigation.PushAsync(page);
                    }
                };

            // The controller may raise its events from the background task, so UI state is only
            // changed through BeginInvokeOnMainThread.
            this._controller.CommunicationStarted += (sender, e) => Device.BeginInvokeOnMainThread(() =>
                {
                    this.ShouldShowActivityIndicator = true;
                });

            this._controller.CommunicationComplete += (sender, e) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                        {
                            // EndRefresh stops the pull-to-refresh spinner. Clear followed by
                            // InsertRange then replaces the whole list, with InsertRange raising
                            // one Reset rather than one event per channel.
                            this.ChannelsListView.EndRefresh();
                            this.ShouldShowActivityIndicator = false;
                            this.Channels.Clear();
                            this.Channels.InsertRange(this._controller.Channels);
                        });
                };

            this._controller.Error += (sender, e) => Device.BeginInvokeOnMainThread(async () =>
                {
                    this.ChannelsListView.EndRefresh();
                    this.ShouldShowActivityIndicator = false;
                    // The error text e is shown as the message. DisplayAlert returns true when
                    // "Retry" is chosen, which starts the same refresh again.
                    var retry = await this.DisplayAlert("Uh oh!", e, "Retry", "Cancel");

                    if (retry)
                    {
                        await this._controller.RefreshAsync(0);
                    }
                });
        }

        public RangeEnabledObservableCollection<Channel> Channels { get; private set; }

        public bool ShouldShowActivityIndicator
        {
            get
            {
                return this._shouldShowActivityIndicator;
            }

            set
            {
                this._shouldShowActivityIndicator = value;
                // Raising PropertyChanged lets the bound activity indicator follow the value.
                this.OnPropertyChanged("ShouldShowActivityIndicator");
            }
        }
        
        public ICommand OnRefreshCommand { get; private set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including the return from a VideosPage, so the channel
            // list is reloaded each time.
            Task.Run(async () =>
            {
                await this._controller.RefreshAsync(0);
            });
        }
    }
}
