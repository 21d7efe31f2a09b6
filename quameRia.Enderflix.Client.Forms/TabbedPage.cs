/*
 * Declares an interstitial ad contract and a TabAppearing callback for tab pages.
 */
using Xamarin.Forms;

namespace quameRia.Enderflix.Client.Forms
{
    public interface IAdMobInterstitial
    {
        void Show(string adUnit);
    }
    public interface ITabbedPage
    {
        void TabAppearing();
    }
}
