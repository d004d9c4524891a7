/*
 * Gives each tag scope its own opaque colour, falling back to transparent for any scope not
 * listed.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using Gardezo.UnifyShared;
using Gardezo.Platform;

namespace Gardezo.UnifyMobile.Converters
{
    public class TagScopeToColorConverter : IValueConverter
    {
		[Preserve]
		public TagScopeToColorConverter()
        {
        }

		[Preserve]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws on unboxing; values outside the listed scopes reach the
            // transparent fallback instead of an exception.
            switch ((TagScope)value)
            {
                // The FF prefix is the alpha byte, making every listed colour fully opaque.
                case TagScope.Software: return Color.FromHex("#FF545454");
                case TagScope.Application: return Color.FromHex("#FFB64444");
                case TagScope.Project: return Color.FromHex("#FF008806");
                case TagScope.Group: return Color.FromHex("#FF006A6A");
                case TagScope.Scene: return Color.FromHex("#FF007A5B");
            }

            return Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
