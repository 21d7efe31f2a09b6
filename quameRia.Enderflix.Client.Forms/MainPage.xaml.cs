/*
 * Builds the four-tab main screen, with each tab wrapped in a NavigationPage. When the selection
 * changes, it notifies the selected tab's page.
 */
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using quameRia.Enderflix.Client.Azure;
using quameRia.Enderflix.Client.Azure.Interfaces;

using quameRia.Enderflix.Client.Controller;

namespace quameRia.Enderflix.Client.Forms
{
    public partial class MainPage : TabbedPage
    {
        public MainPage()
        {
            InitializeComponent();

			Children.Add(new NavigationPage(new VideosPage()));
            // Titles are set on the NavigationPage wrappers by index, so they rely on the order of
            // the Add calls.
            Children[0].Title = "Videos";

            Children.Add(new NavigationPage(new ChannelsPage()));
            Children[1].Title = "Channels";

            Children.Add(new NavigationPage(new FavoritesPage()));
            Children[2].Title = "Favorites";

            Children.Add(new NavigationPage(new RecentsPage()));
            Children[3].Title = "Recents";

			this.CurrentPageChanged += (sender, e) =>
			{
				// Only the top page of the selected tab's navigation stack is checked, and only if
				// it implements ITabbedPage.
				if ((this.CurrentPage is NavigationPage) && ((this.CurrentPage as NavigationPage).CurrentPage is ITabbedPage))
				{
					((this.CurrentPage as NavigationPage).CurrentPage as ITabbedPage).TabAppearing();
				}
			};
        }
    }
}
