/*
 * Picks a notification icon resource for a configuration state; NotApplicable shows no icon and
 * any other unlisted state throws.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using Gardezo.Platform;
using Gardezo.UnifyShared.ViewModels;

namespace Gardezo.UnifyMobile.Converters
{
	public class ConfigurationStateToIconConverter : IValueConverter
    {
		[Preserve]
		public ConfigurationStateToIconConverter()
        {
        }

		[Preserve]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			// Unboxing a null value to the enum throws before any case is checked.
			switch ((ConfigurationState)value)
            {
				case ConfigurationState.NotApplicable:
					return null;
				case ConfigurationState.EnvironmentConfigurationFailure:
					// Icons are looked up by key in the application-wide resource dictionary at
					// each conversion, so these keys must be defined there.
					return Application.Current.Resources["iconNotifyWarning"];
                case ConfigurationState.NotLicensed:
					return Application.Current.Resources["iconNotifyDenied"];
                case ConfigurationState.ConfigurationFailure:
					return Application.Current.Resources["iconNotifyError"];
				default:
					throw new ArgumentOutOfRangeException("Unknown Configuration State");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
