/*
 * Places a marker on a trace whose levels are taken to be evenly spaced across a frequency range,
 * and builds its label text. Update picks a point index by the marker type and turns it back into
 * a frequency and a level. It then raises change notifications for both values and for FullText.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalaSoft.MvvmLight;
using Gardezo.Platform.Plots;
using Gardezo.UnifyShared.Models;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// A marker and where it stands on the live trace.
    /// </summary>
    public class MarkerViewModel : ViewModelBase
    {
        public MarkerViewModel(MarkerModel model)
        {
            Model = model;
        }

        public MarkerModel Model { get; }

        /// <summary>
        /// Where the marker stands; null while there is nothing to read.
        /// </summary>
        public double? FrequencyHz { get; private set; }

        public double? Level { get; private set; }

        /// <summary>
        /// The invariant culture always gives a '.' decimal point. A frequency of 140e6 Hz at -42.5
        /// dB reads "140.000 MHz, -42.50 dB".
        /// </summary>
        public string FullText => FrequencyHz == null || Level == null
            ? $"M{Model.Number} {Model.Type}: --"
            : String.Format(CultureInfo.InvariantCulture, "M{0} {1}: {2:0.000} MHz, {3:0.00} dB", Model.Number, Model.Type, FrequencyHz / 1e6, Level);

        /// <summary>
        /// Places the marker on the levels, evenly spaced from startHz to stopHz.
        /// </summary>
        internal void Update(double startHz, double stopHz, IList<double> levels)
        {
            int count = levels.Count;
            // With a single level or none, the step is 0 and every index maps to startHz.
            double step = count > 1 ? (stopHz - startHz) / (count - 1) : 0;
            int index = -1;

            switch (Model.Type)
            {
                case MarkerType.Max:
                    // IndexOf returns the first position of the peak when several levels are equal
                    // to it.
                    index = count == 0 ? -1 : levels.IndexOf(levels.Max());
                    break;
                case MarkerType.Min:
                    index = count == 0 ? -1 : levels.IndexOf(levels.Min());
                    break;
                case MarkerType.Value:
                    // This is the nearest point to the marker's frequency, clamped to the trace.
                    // With 100–200 MHz and 11 levels the step is 10 MHz, so 137 MHz gives 3.7,
                    // which rounds to index 4, shown as 140 MHz.
                    index = count == 0 ? -1 : step == 0 ? 0 : (int)Math.Max(0, Math.Min(count - 1, Math.Round((Model.FrequencyHz - startHz) / step)));
                    break;
            }

            // An Absolute marker shows its stored frequency and level, whatever the trace holds.
            if (Model.Type == MarkerType.Absolute)
            {
                FrequencyHz = Model.FrequencyHz;
                Level = Model.Level;
            }
            else
            {
                // An index of -1 comes from an empty trace or from a type the switch does not
                // handle, and shows as "--".
                FrequencyHz = index < 0 ? (double?)null : startHz + index * step;
                Level = index < 0 ? (double?)null : levels[index];
            }

            RaisePropertyChanged(nameof(FrequencyHz));
            RaisePropertyChanged(nameof(Level));
            RaisePropertyChanged(nameof(FullText));
        }
    }
}
