/*
 * Turns a reference into a boolean: true when non-null, or, with an invert parameter, true when
 * null.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using Gardezo.Platform;

namespace Gardezo.UnifyMobile.Converters
{
    public class ObjectRefToBooleanConverter : IValueConverter
    {
		[Preserve]
		public ObjectRefToBooleanConverter()
        {
        }

		[Preserve]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is compared case-insensitively, so "Invert" with a null value gives
            // true; any other parameter keeps the normal test.
            return parameter != null && parameter.ToString().ToLower() == "invert" ? value == null : value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
