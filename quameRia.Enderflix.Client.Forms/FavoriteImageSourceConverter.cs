/*
 * Turns a favorite flag into the image file name shown for it, and back again, so XAML can bind an
 * image source to a bool.
 */
namespace quameRia.Enderflix.Client.Forms
{
    using System;
    using System.Globalization;

    using Xamarin.Forms;

    public class FavoriteImageSourceConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is a direct cast, so value must be a boxed bool; null or any other type throws
            // InvalidCastException.
            var favorited = (bool)value;

            if (favorited)
            {
                return "ic_favorite_selected.png";
            }

            return "ic_favorite.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var png = (string)value;

            // Only the selected image name converts back to true; every other string, including
            // "ic_favorite.png", gives false.
            if (png == "ic_favorite_selected.png")
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
