/*
 * Base page for the video lists that derives a bindable Orientation and RowHeight from the size it
 * is allocated. Both setters raise property-changed, so XAML bindings and the template selector
 * pick up the new values.
 */
using Xamarin.Forms;

namespace quameRia.Enderflix.Client.Forms
{
    public enum Orientation
    {
        Portrait,
        Landscape
    }
    public class VideoContentPageBase : ContentPage, IOrientation
    {
        public VideoContentPageBase()
        {
        }
        private int _rowHeight;
        private Orientation _orientation;


        public int RowHeight
        {
            get
            {
                return _rowHeight;
            }

            set
            {
                _rowHeight = value;
                OnPropertyChanged(nameof(RowHeight));
            }
        }

        public Orientation Orientation
        {
            get
            {
                return _orientation;
            }

            set
            {
                _orientation = value;
                OnPropertyChanged(nameof(Orientation));
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Portrait means width < height. A portrait phone gets 350 rows, a portrait tablet
            // 140, and everything else is Landscape with 140. For example, 360×640 on a phone
            // gives Portrait and 350, and 640×360 gives Landscape and 140. A square size, or
            // portrait on any other idiom, falls to Landscape.
            if (width < height && Device.Idiom == TargetIdiom.Phone)
            {
                this.Orientation = Orientation.Portrait;
                this.RowHeight = 350;
            }
            else if (width < height && Device.Idiom == TargetIdiom.Tablet)
            {
                this.Orientation = Orientation.Portrait;
                this.RowHeight = 140;
            }
            else
            {
                this.Orientation = Orientation.Landscape;
                this.RowHeight = 140;
            }
        }
    }
}
