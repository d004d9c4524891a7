using System.Collections.Generic;
using System.Xml.Serialization;
using OxyPlot;

namespace Gardezo.UnifyShared.Models
{
    /// <summary>
    /// The state of a channel as plain data (sweep range, traces, markers, limits, display
    /// options), and the plot that shows it.
    /// </summary>
    public class ChannelModel
    {
        public string Title { get; set; }

        public string YAxisTitle { get; set; }

        public double StartHz { get; set; } = 1000e6;

        public double StopHz { get; set; } = 3000e6;

        public int Points { get; set; } = 201;

        /// <summary>
        /// The Y range shown when not zoomed, in dB.
        /// </summary>
        public double YMin { get; set; } = -120;

        public double YMax { get; set; } = 0;

        public bool IsLogY { get; set; }

        public bool IsPolarityInverted { get; set; }

        /// <summary>
        /// True when the Y axis fits the data rather than YMin..YMax.
        /// </summary>
        public bool IsZoomed { get; set; }

        public List<TraceModel> Traces { get; set; } = new List<TraceModel>();

        public List<MarkerModel> Markers { get; set; } = new List<MarkerModel>();

        public List<LimitModel> Limits { get; set; } = new List<LimitModel>();

        [XmlIgnore]
        public PlotModel Plot { get; set; }
    }
}
