/*
 * Assigns each trace index a colour from the shared trace palette, cycling through it.
 */
using System;
using System.Globalization;

using Gardezo.Platform;
using Gardezo.UnifyShared;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Converters
{
    public class TraceIndexToColorConverter : IValueConverter
    {
		[Preserve]
		public TraceIndexToColorConverter()
        {
        }

		[Preserve]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			// The modulo wraps indices: with an eight-entry palette, index 10 uses entry 2; a
			// negative index gives a negative remainder and throws.
			return Color.FromHex(AppResources.TraceColors[(int)value % AppResources.TraceColors.Length]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
