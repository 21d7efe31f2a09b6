/*
 * A ContentView whose constructor sets no content, so it renders empty.
 */
using Xamarin.Forms;

namespace quameRia.Enderflix.Client.Forms
{
    public partial class AdMobView : ContentView
    {
        public AdMobView()
        {
        }
    }
}
