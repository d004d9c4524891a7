/*
 * Shows doubles as text and parses edited text back to a double, passing through anything it
 * cannot convert.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using Gardezo.Platform;

namespace Gardezo.UnifyMobile.Converters
{
    public class StringDoubleConverter : IValueConverter
    {
		[Preserve]
		public StringDoubleConverter()
        {
        }

		[Preserve]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
                return value.ToString();

            return value;
        }

		[Preserve]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (double.TryParse(value as string, out double result))
                return result;

            // Unparseable text, such as "abc", is returned unchanged, so the binding receives the
            // original string.
            return value;
        }
    }
}
