/*
 * Yields true when a bound number is positive; one-way only.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using Gardezo.Platform;

namespace Gardezo.UnifyMobile.Converters
{
    public class GreaterThanZeroConverter : IValueConverter
    {
		[Preserve]
		public GreaterThanZeroConverter()
        {
        }

		[Preserve]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToInt64 rounds to nearest even and treats null as 0, so 0.4 and 0.5 give
            // false while 0.6 gives true.
            return System.Convert.ToInt64(value) > 0L;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
