/*
 * Maps a calibration status to a traffic-light colour for binding: green for success, red for
 * failure or abort, yellow for skipped or warning, grey otherwise.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using Gardezo.CaaCommon;
using Gardezo.Platform;

namespace Gardezo.UnifyMobile.Converters
{
    public class CalStatusToColorConverter : IValueConverter
    {
		[Preserve]
		public CalStatusToColorConverter()
        {
        }

		private static readonly Color Green = Color.FromHex("#6CB042");

		private static readonly Color Red = Color.FromHex("#CC0000");

		private static readonly Color Yellow = Color.FromHex("#E5BF00");

		[Preserve]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			// The nullable cast accepts a null binding; a boxed value of another type throws here.
			CalStatus? status = (CalStatus?)value;

			if (status != null)
			{
				switch ((CalStatus)status)
				{
				case CalStatus.Calibrated:
					return Green;
				case CalStatus.Failed:
				case CalStatus.Aborted:
					return Red;
				case CalStatus.Skipped:
				case CalStatus.Warning:
					return Yellow;
				}
			}

            // Reached for null and for any status not listed above.
            return Color.Gray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
