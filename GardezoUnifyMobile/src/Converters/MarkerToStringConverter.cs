/*
 * Shows a marker view model as its translated full text, or an empty string for anything else,
 * including null.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using Gardezo.Platform;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.ViewModels;

namespace Gardezo.UnifyMobile.Converters
{
    public class MarkerToStringConverter : IValueConverter
    {
		[Preserve]
		public MarkerToStringConverter()
        {
        }

		[Preserve]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast turns null and other types into null instead of throwing.
            var vm = value as MarkerViewModel;

            if (vm != null)
            {
				return Strings.T(vm.FullText);
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
