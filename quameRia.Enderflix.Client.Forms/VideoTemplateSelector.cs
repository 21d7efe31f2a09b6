/*
 * Picks a list cell template from the device idiom and the Orientation of the container's binding
 * context, which is cast to IOrientation.
 */
using Xamarin.Forms;

namespace quameRia.Enderflix.Client.Forms
{
    public class VideoTemplateSelector : DataTemplateSelector
    {
        public VideoTemplateSelector()
        {
        }
        public DataTemplate PhonePortraitTemplate { get; set; }
        public DataTemplate TabletAndLandscapeTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (container.BindingContext != null)
            {
                IOrientation orientation = (container.BindingContext as IOrientation);
                // A portrait phone gets the phone template. Any tablet, or a landscape page on any
                // idiom, gets the tablet/landscape template. Anything else falls through to the
                // phone template below, including an absent binding context or a portrait page on
                // another idiom.
                if (Device.Idiom == TargetIdiom.Phone && orientation.Orientation == Orientation.Portrait)
                {
                    return this.PhonePortraitTemplate;
                }
                else if (Device.Idiom == TargetIdiom.Tablet || orientation.Orientation == Orientation.Landscape)
                {
                    return this.TabletAndLandscapeTemplate;
                }
            }
            return this.PhonePortraitTemplate;
            
        }
    }
}
