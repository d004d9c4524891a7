/*
 * Colours a pass/fail flag as semi-transparent green or red, the leading 88 byte being the alpha
 * channel.
 */
using System;
using System.Globalization;

using Xamarin.Forms;
using Gardezo.Platform;

namespace Gardezo.UnifyMobile.Converters
{
    public class IsPassingToColorConverter : IValueConverter
    {
		[Preserve]
		public IsPassingToColorConverter()
        {
        }

		[Preserve]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value throws at the cast.
            return (bool)value ? Color.FromHex("#8851FF00") : Color.FromHex("#88FF0000");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
